/*
 * Reads the resources embedded in the program, named as the code asks for them ("Models/Cube.x",
 * "SSpecular.fx", or an image that a model's material names).
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace rubik.Resources
{
    static class ResourceReader
    {
        static Dictionary<string, byte[]> resources;

        /// <summary>
        /// Reads every embedded resource once; GetResource hands out copies.
        /// </summary>
        public static void Init()
        {
            resources = new Dictionary<string, byte[]>();
            Assembly assembly = typeof(ResourceReader).Assembly;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                using (Stream stream = assembly.GetManifestResourceStream(name))
                using (MemoryStream copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    resources[name] = copy.ToArray();
                }
            }
        }
        /// <summary>
        /// The text of an effect, a Bitmap of an image and a Stream of anything else.
        /// </summary>
        public static object GetResource(string name)
        {
            MemoryStream stream = new MemoryStream(resources[name]);
            switch (Path.GetExtension(name).ToLowerInvariant())
            {
                case ".fx":
                    return new StreamReader(stream).ReadToEnd();
                case ".bmp":
                case ".png":
                case ".jpg":
                    return new System.Drawing.Bitmap(stream);
                default:
                    return stream;
            }
        }
    }
}
