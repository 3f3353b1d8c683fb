/*
 * Full-screen colour fade over the camera. StartAlphaFade adds one fade to the scene's fade
 * object: after delay seconds its colour's alpha runs over fadeTime seconds from 1 to 0 (fade in,
 * the screen is covered until then) or from 0 to 1 (fade out), then onFadeFinish runs. A fade that
 * is not kept removes itself when over; a kept one stays, covering the screen after a fade out,
 * until the caller destroys it.
 */
using System;
using UnityEngine;

namespace TorleVan.Effect
{
    public class CameraFade : MonoBehaviour
    {
        private static GameObject fadeObject;

        /// <summary>
        /// The colour laid over the screen; its alpha is the fade's current cover.
        /// </summary>
        public Color fadeColor;

        private bool isFadeIn;
        private float fadeTime;
        private float delay;
        private float elapsed;
        private bool keep;
        private bool isOver;
        private Action onFadeFinish;

        public static CameraFade StartAlphaFade(Color color, bool isFadeIn, float fadeTime, float delay)
        {
            return StartAlphaFade(color, isFadeIn, fadeTime, delay, null, false);
        }

        public static CameraFade StartAlphaFade(Color color, bool isFadeIn, float fadeTime, float delay, bool keep)
        {
            return StartAlphaFade(color, isFadeIn, fadeTime, delay, null, keep);
        }

        public static CameraFade StartAlphaFade(Color color, bool isFadeIn, float fadeTime, float delay, Action onFadeFinish, bool keep = false)
        {
            if (fadeObject == null)
            {
                fadeObject = new GameObject("CameraFade");
            }
            CameraFade fade = fadeObject.AddComponent<CameraFade>();
            fade.fadeColor = color;
            fade.fadeColor.a = isFadeIn ? 1f : 0f;
            fade.isFadeIn = isFadeIn;
            fade.fadeTime = fadeTime;
            fade.delay = delay;
            fade.onFadeFinish = onFadeFinish;
            fade.keep = keep;
            return fade;
        }

        void Update()
        {
            if (isOver)
            {
                return;
            }
            elapsed += Time.deltaTime;
            if (elapsed < delay)
            {
                return;
            }
            float t = fadeTime > 0f ? Mathf.Clamp((elapsed - delay) / fadeTime, 0f, 1f) : 1f;
            fadeColor.a = isFadeIn ? 1f - t : t;
            if (t < 1f)
            {
                return;
            }
            isOver = true;
            if (onFadeFinish != null)
            {
                onFadeFinish();
            }
            if (!keep)
            {
                Destroy(this);
            }
        }
    }
}
