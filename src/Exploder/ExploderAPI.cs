/*
 * Option enums that say when exploded fragments are deactivated and how they fade out.
 */
using UnityEngine;
using Exploder.Core;

namespace Exploder
{
        public enum DeactivateOptions
        {
                Never,
                OutsideOfCamera,
                Timeout
        }

        public enum FadeoutOptions
        {
                None,
                FadeoutAlpha,
                ScaleDown
        }

}
