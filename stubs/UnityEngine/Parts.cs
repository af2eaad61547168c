// Stands in for the Unity engine so that src/ builds and runs here; no part of the game.
// Colliders and rigidbodies, which Engine.Frame moves and checks; renderers, sound, particles,
// animators, tilemaps and UI text, which keep their flags and values: nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine {
    public class Collider2D : Behaviour {
        public Vector2 size = new Vector2(1, 1);
    }

    public class BoxCollider2D : Collider2D {
    }

    public class CapsuleCollider2D : Collider2D {
    }

    public class Rigidbody2D : Component {
        public Vector2 velocity;
    }

    public class Sprite : Object {
    }

    public class AudioClip : Object {
    }

    public class SpriteRenderer : Component {
        public bool enabled = true;
        public bool flipX;
        public Sprite sprite;
    }

    public class AudioSource : Behaviour {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub, unlike Unity, where it turns false when
        /// the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        /// <summary>
        /// Plays nothing in this stub, unlike Unity, which plays the clip once.
        /// </summary>
        public void PlayOneShot(AudioClip clip) {
        }
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        internal override void Copied() {
            parameters = new Dictionary<string, object>(parameters);
        }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) ? (float)v : 0;
    }
}

namespace UnityEngine.Tilemaps {
    public class TileBase : Object {
    }

    public class Tilemap : Component {
        private Dictionary<Vector3Int, TileBase> tiles = new Dictionary<Vector3Int, TileBase>();

        internal override void Copied() {
            tiles = new Dictionary<Vector3Int, TileBase>(tiles);
        }

        public void SetTile(Vector3Int position, TileBase tile) => tiles[position] = tile;
        public TileBase GetTile(Vector3Int position) => tiles.GetValueOrDefault(position);
    }
}

namespace UnityEngine.UI {
    public class Text : Behaviour {
        public string text = "";
    }
}
