/*
 * Base of every screen model (*_Model). It is the NData context its view binds; UIState tells
 * whether the screen is shown, and show/hide run when the view is shown or hidden.
 */
namespace TorleVan.UI
{
    public class UIModel : EZData.Context
    {
        /// <summary>
        /// True from the view's show to its hide; set by UIInterface before show/hide run.
        /// </summary>
        public bool UIState;

        public virtual void show()
        {
        }

        public virtual void hide()
        {
        }
    }
}
