/*
 * Base of every screen view (*_View). initContext binds the screen's model to the NGUI widgets
 * under the view (through an NguiRootContext on the same object). show and hide turn the widgets
 * on and off, tell the model, and report the end of the fade through onFadeOver, which the
 * managers use to switch a hidden screen off.
 */
using UnityEngine;

namespace TorleVan.UI
{
    public class UIInterface : MonoBehaviour
    {
        public delegate void FadeOver(string uiName, bool isVisible);

        public FadeOver onFadeOver;

        protected UIModel context;

        /// <summary>
        /// True from show to hide.
        /// </summary>
        public bool IsShown { get; private set; }

        public void initContext(EZData.Context context)
        {
            NguiRootContext root = GetComponent<NguiRootContext>();
            if (root == null)
            {
                root = gameObject.AddComponent<NguiRootContext>();
            }
            root.SetContext(context);
            this.context = context as UIModel;
        }

        public virtual void show()
        {
            IsShown = true;
            NguiUtils.SetVisible(gameObject, true);
            if (context != null)
            {
                context.UIState = true;
                context.show();
            }
            if (onFadeOver != null)
            {
                onFadeOver(name, true);
            }
        }

        public virtual void hide()
        {
            IsShown = false;
            NguiUtils.SetVisible(gameObject, false);
            if (context != null)
            {
                context.UIState = false;
                context.hide();
            }
            if (onFadeOver != null)
            {
                onFadeOver(name, false);
            }
        }

        /// <summary>
        /// The back button of a screen; by default it returns to the screen shown before.
        /// </summary>
        public virtual void back()
        {
            UIManager.backPrev();
        }
    }
}
