// Stand-in for UnityEngine's renderers, materials, textures and sprites. Nothing is drawn;
// Texture2D.LoadImage decodes with StbImageSharp. Written from the game's callers.
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Material(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field, so reading it makes no per-renderer copy, unlike Unity's material getter,
        /// which instantiates one.
        /// </summary>
        public Material material;
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color value; colors.TryGetValue(name, out value); return value; }
    }

    public class MeshRenderer : Renderer
    {
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.colors.Clear();
            foreach (var pair in properties.colors) block.colors[pair.Key] = pair.Value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest.colors.Clear();
            foreach (var pair in block.colors) dest.colors[pair.Key] = pair.Value;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Takes the decoded image's size; false for data that is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // Pivot and pixelsPerUnit are ignored, while Unity keeps both on the sprite.
            return new Sprite { texture = texture, rect = rect };
        }
    }
}
