/*
 * Material changes applied to an object and everything under it: alphaEeffect sets the alpha of
 * every material's colour (fades, stealth), shaderChange swaps the shader of every material
 * (the colony ship's build-mode look).
 */
using UnityEngine;

namespace TorleVan.Utils
{
    public class MaterialKit
    {
        public static void alphaEeffect(GameObject go, float alpha)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
            {
                foreach (Material material in renderer.materials)
                {
                    Color color = material.color;
                    color.a = alpha;
                    material.color = color;
                }
            }
        }

        public static void shaderChange(GameObject go, Shader shader)
        {
            foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
            {
                foreach (Material material in renderer.materials)
                {
                    material.shader = shader;
                }
            }
        }
    }
}
