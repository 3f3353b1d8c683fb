/*
 * The UI root of the game scene. Each direct child named after a UiTag member is a screen and
 * carries that screen's UIInterface; children with other names are left alone. Every screen is
 * awake from the scene start (their models listen to the server from then on); after the first
 * frame the screens not shown are switched off, and later a screen is switched off when its hide
 * is over, so its OnEnable runs again each time it is shown.
 * switchTo hides the screen shown, shows the new one, keeps the one before for backPrev and raises
 * uiSwitchEvent. The first screen is Login for a player who has no home station yet, MainScreen
 * otherwise. The pop-ups are children too: POP_Warning the sliding banner (Banner_View), POP_Msg
 * the message box (Warning_View), POP_Input the input box (Input_View), and POP_Dialog an inactive
 * template cloned for each dialog, since a Dialog_View destroys itself once hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TorleVan.UI
{
    public class UIManager : MonoBehaviour
    {
        public delegate void UISwitchEvent(UiTag tag);

        public static UIManager current = null;

        public UiTag currentTag { get; private set; }
        public GameObject currentUI { get; private set; }

        /// <summary>
        /// Raised after each switch with the tag of the screen now shown.
        /// </summary>
        public UISwitchEvent uiSwitchEvent;

        private UiTag prevTag = UiTag.None;
        private Dictionary<UiTag, GameObject> UI = new Dictionary<UiTag, GameObject>();

        void Awake()
        {
            current = this;
            foreach (Transform item in transform)
            {
                if (!System.Enum.IsDefined(typeof(UiTag), item.name))
                {
                    continue;
                }
                UiTag tag = (UiTag)System.Enum.Parse(typeof(UiTag), item.name);
                UI[tag] = item.gameObject;
                UIInterface ui = item.GetComponent<UIInterface>();
                if (ui != null && tag != UiTag.POP_Dialog)
                {
                    ui.onFadeOver += fadeOverAction;
                }
            }
        }

        void Start()
        {
            StartCoroutine(enterScene());
        }

        /// <summary>
        /// Waits one frame so every screen has run its Start, then switches off the screens not
        /// shown, lets DUIManager switch off its panels once faded too, reports the client login
        /// and shows the first screen.
        /// </summary>
        private IEnumerator enterScene()
        {
            yield return null;
            foreach (KeyValuePair<UiTag, GameObject> kvp in UI)
            {
                if (kvp.Key != UiTag.POP_Dialog && kvp.Value != null && kvp.Value != currentUI && kvp.Value.activeSelf)
                {
                    UIInterface ui = kvp.Value.GetComponent<UIInterface>();
                    if (ui == null || !ui.IsShown)
                    {
                        kvp.Value.SetActive(false);
                    }
                }
            }
            DUIManager.initOver = true;
            Login_View.sendClientLogin();
            if (currentTag == UiTag.None)
            {
                bool hasHome = Player.player != null && Player.player.getColonizeStationByState(ColonizeStation.State.DEFEND_HOME) != null;
                switchTo(hasHome ? UiTag.MainScreen : UiTag.Login);
            }
        }

        void fadeOverAction(string uiName, bool isVisible)
        {
            if (isVisible || !System.Enum.IsDefined(typeof(UiTag), uiName))
            {
                return;
            }
            GameObject ui;
            if (UI.TryGetValue((UiTag)System.Enum.Parse(typeof(UiTag), uiName), out ui) && ui != null && ui != currentUI)
            {
                ui.SetActive(false);
            }
        }

        private GameObject getUI(UiTag tag)
        {
            GameObject ui;
            if (!UI.TryGetValue(tag, out ui) || ui == null)
            {
                Debug.LogWarning("Not fund this UI:" + tag);
                return null;
            }
            if (!ui.activeSelf)
            {
                ui.SetActive(true);
            }
            return ui;
        }

        /// <summary>
        /// Shows the screen of the tag; None hides the one shown. Switching to the screen already
        /// shown does nothing.
        /// </summary>
        public static void switchTo(UiTag tag)
        {
            if (current == null)
            {
                Debug.LogWarning("No UIManager for " + tag);
                return;
            }
            current.switchScreen(tag);
        }

        private void switchScreen(UiTag tag)
        {
            if (tag == currentTag && currentUI != null)
            {
                return;
            }
            GameObject ui = null;
            if (tag != UiTag.None)
            {
                ui = getUI(tag);
                if (ui == null)
                {
                    return;
                }
            }
            GameObject last = currentUI;
            prevTag = currentTag;
            currentTag = tag;
            currentUI = ui;
            if (last != null)
            {
                last.GetComponent<UIInterface>().hide();
            }
            if (ui != null)
            {
                ui.GetComponent<UIInterface>().show();
            }
            if (uiSwitchEvent != null)
            {
                uiSwitchEvent(tag);
            }
        }

        /// <summary>
        /// Returns to the screen shown before the current one.
        /// </summary>
        public static void backPrev()
        {
            if (current == null || current.prevTag == UiTag.None)
            {
                return;
            }
            switchTo(current.prevTag);
        }

        public static void popWarning(string msg)
        {
            popWarning(msg, null);
        }

        /// <summary>
        /// Slides the warning in; a tap on it runs the action. msg is a localization key or a
        /// ready text.
        /// </summary>
        public static void popWarning(string msg, Banner_View.WarningAction action)
        {
            Banner_View banner = getPop<Banner_View>(UiTag.POP_Warning, msg);
            if (banner != null)
            {
                banner.pop(msg, action, true);
            }
        }

        /// <summary>
        /// inQueue false shows the warning at once in place of the one shown, instead of after it.
        /// </summary>
        public static void popWarning(string msg, bool inQueue)
        {
            Banner_View banner = getPop<Banner_View>(UiTag.POP_Warning, msg);
            if (banner != null)
            {
                banner.pop(msg, null, inQueue);
            }
        }

        /// <summary>
        /// Opens a new dialog over the screen; cancel and action run from its two buttons.
        /// </summary>
        public static void popDialog(string msg, Dialog_View.DialogCancel cancel = null, Dialog_View.DialogAction action = null)
        {
            GameObject template;
            if (current == null || !current.UI.TryGetValue(UiTag.POP_Dialog, out template) || template == null)
            {
                Debug.LogWarning("No dialog for: " + msg);
                return;
            }
            GameObject dialogObj = (GameObject)Instantiate(template);
            dialogObj.transform.parent = template.transform.parent;
            dialogObj.transform.localPosition = template.transform.localPosition;
            dialogObj.transform.localRotation = Quaternion.identity;
            dialogObj.transform.localScale = Vector3.one;
            Dialog_View dialog = dialogObj.GetComponent<Dialog_View>();
            dialog.onFadeOver += delegate(string uiName, bool isVisible)
            {
                if (!isVisible && dialogObj != null)
                {
                    dialogObj.SetActive(false);
                }
            };
            dialogObj.SetActive(true);
            dialog.setMsg(Localization.Get(msg), cancel, action);
            dialog.show();
        }

        /// <summary>
        /// Opens the input box; action gets the text typed and closes the box by returning true.
        /// </summary>
        public static void popInput(string title, string hint, string buttonText, Input_View.InputAction action)
        {
            Input_View input = getPop<Input_View>(UiTag.POP_Input, title);
            if (input != null)
            {
                input.pop(title, hint, buttonText, action);
            }
        }

        /// <summary>
        /// Shows a server message in the message box, closed by its button.
        /// </summary>
        public static void popMessage(string msg)
        {
            Warning_View box = getPop<Warning_View>(UiTag.POP_Msg, msg);
            if (box != null)
            {
                box.pop(string.Empty, msg, 1);
            }
        }

        private static T getPop<T>(UiTag tag, string msg) where T : UIInterface
        {
            GameObject ui = current != null ? current.getUI(tag) : null;
            T pop = ui != null ? ui.GetComponent<T>() : null;
            if (pop == null)
            {
                Debug.LogWarning("[" + tag + "] " + msg);
            }
            return pop;
        }
    }
}
