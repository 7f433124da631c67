// Stand-in of Vectrosity (line drawing library): a VectorLine keeps its points, colour, width and joins
// on a GameObject under the shared canvas "VectorCanvas"; headless, it draws nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }
    public enum Joins { Fill, None }

    public class VectorLine
    {
        static Canvas vector_canvas;
        readonly RectTransform rect_transform;
        public List<Vector2> points2;
        public List<Vector3> points3;
        public float lineWidth;
        public LineType lineType;
        public Color color = Color.white;
        public Joins joins = Joins.None;

        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType) : this(name, width, lineType)
        {
            points2 = points;
        }
        public VectorLine(string name, List<Vector3> points, Texture texture, float width, LineType lineType) : this(name, width, lineType)
        {
            points3 = points;
        }
        VectorLine(string name, float width, LineType line_type)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(canvas.transform, false);
            go.AddComponent<VectorObject2D>().vectorLine = this;
            rect_transform = (RectTransform)go.transform;
            lineWidth = width;
            lineType = line_type;
        }

        public RectTransform rectTransform { get { return rect_transform; } }

        // Created on first use (again after it was destroyed), kept across scenes.
        public static Canvas canvas
        {
            get
            {
                if (vector_canvas == null)
                {
                    GameObject go = new GameObject("VectorCanvas");
                    Object.DontDestroyOnLoad(go);
                    vector_canvas = go.AddComponent<Canvas>();
                }
                return vector_canvas;
            }
        }

        public static void SetCanvasCamera(Camera cam)
        {
            canvas.worldCamera = cam;
        }

        public void SetColor(Color c)
        {
            color = c;
        }

        // Headless: there is nothing to draw.
        public void Draw()
        {
        }

        public void Draw3D()
        {
        }
    }

    // What a line's object carries, as in Vectrosity: the line it draws.
    public class VectorObject2D : MonoBehaviour
    {
        public VectorLine vectorLine;
    }
}
