// Stand-in for the Unity engine: scene management, UI buttons, TextMeshPro text and tilemaps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            if (Engine.builders.ContainsKey(sceneName))
            {
                Engine.pendingScene = sceneName;
            }
            else
            {
                Console.Error.WriteLine($"Scene '{sceneName}' couldn't be loaded: it is not in the build.");
            }
        }

        internal static void Loaded(string sceneName)
        {
            activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public readonly ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;

            public void AddListener(Action call)
            {
                listeners += call;
            }

            public void Invoke()
            {
                listeners?.Invoke();
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tile : UnityEngine.Object
    {
    }

    // Cells of one unit from the tilemap's position.
    public class Tilemap : Behaviour
    {
        private List<Vector3Int> cells = new List<Vector3Int>();

        public Vector3 tileAnchor = new Vector3(0.5f, 0.5f, 0f);

        /// <summary>
        /// Removing a cell shrinks cellBounds at once. Unity's cellBounds keeps its size until
        /// CompressBounds is called.
        /// </summary>
        public void SetTile(Vector3Int position, Tile tile)
        {
            cells.Remove(position);
            if (tile != null)
            {
                cells.Add(position);
            }
        }

        public bool HasTile(Vector3Int position) => cells.Contains(position);

        // The painted cells; xMax and yMax are excluded.
        public BoundsInt cellBounds => cells.Count == 0 ? new BoundsInt() : new BoundsInt
        {
            xMin = cells.Min(c => c.x),
            yMin = cells.Min(c => c.y),
            xMax = cells.Max(c => c.x) + 1,
            yMax = cells.Max(c => c.y) + 1
        };

        public Vector3 CellToWorld(Vector3Int position) => transform.position + new Vector3(position.x, position.y, position.z);
    }
}
