// Stand-in for Unity's assets and rendering/audio components: Resources loads the placeholder files under
// the copied Assets/Resources folder, Application gives the data folders, and nothing is drawn:
// a played clip is printed as one line.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        /// <summary>
        /// Any file named path.* is taken, whatever T is, and the result is an empty object named
        /// after its relative path. Unity instead returns the asset's data, and only an asset of
        /// type T.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (Directory.Exists(folder))
            {
                foreach (string found in Directory.GetFiles(folder, file + ".*"))
                {
                    return Asset<T>(found);
                }
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            List<T> assets = new List<T>();
            string folder = Path.Combine(Root, path);
            if (Directory.Exists(folder))
            {
                foreach (string found in Directory.GetFiles(folder))
                {
                    assets.Add(Asset<T>(found));
                }
            }
            return assets.ToArray();
        }

        private static T Asset<T>(string file) where T : Object, new()
        {
            string key = Path.ChangeExtension(Path.GetRelativePath(Root, file), null).Replace('\\', '/');
            if (!loaded.TryGetValue(key, out Object asset))
            {
                asset = new T { name = key };
                loaded[key] = asset;
            }
            return (T)asset;
        }
    }

    public static class Application
    {
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");

        // saves go under the user's home; tests may point them elsewhere
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".celestia-at-arms");

        /// <summary>
        /// Quit only sets a flag, unlike Unity, where it ends the player.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public class Camera : Behaviour
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override void CopyFrom(Component source)
        {
            sprite = ((SpriteRenderer)source).sprite;
            color = ((SpriteRenderer)source).color;
        }
    }

    public class LineRenderer : Component
    {
        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; }
        public Vector3[] positions { get; private set; } = new Vector3[0];

        public void SetColors(Color start, Color end)
        {
            startColor = start;
            endColor = end;
        }

        public void SetPositions(Vector3[] newPositions) => positions = newPositions;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Volume is stored exactly as given, unlike Unity's AudioSource, which clamps it to 0..1.
        /// </summary>
        public float volume { get; set; } = 1f;

        public void Stop()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
            {
                Debug.Log("PlayOneShot was called with a null AudioClip.");
                return;
            }
            Debug.Log("[sound] " + clip.name + " (volume " + volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ")");
        }
    }
}
