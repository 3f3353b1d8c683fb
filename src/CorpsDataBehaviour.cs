/*
 * Shows one alliance member's station on the map: a small colonizer model plus a floating UI with
 * name, level, health bar, lock icon and damage fire effects. corpsDataPropertyBind finds the UI
 * children and sets duiLoadOver. The refresh coroutine then copies corpsData into them, swaps in a
 * fresh model and moves this object to the member's coordinates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorleVan.Utils;

public class CorpsDataBehaviour : MonoBehaviour
{
    public CorpsData corpsData;
    private GameObject shipObject;
    public DUIAdapter property;
    private UILabel roleName;
    private UILabel colonizeLevel;
    private UIProgressBar hpBar;
    GameObject inLock;
    public bool duiLoadOver = false;
    public UIPlayTween lockTween;
    public GameObject[] fireEffects;

    /// <summary>
    /// Children are found by fixed names, and the lock tween starts hidden.
    /// </summary>
    public void corpsDataPropertyBind(DUIAdapter adapter)
    {
        if (adapter == null)
        {
            return;
        }
        this.property = adapter.GetComponent<DUIAdapter>();
        inLock = adapter.uiObj.FindChild("lock");
        roleName = adapter.uiObj.FindChild("roleName").GetComponent<UILabel>();
        colonizeLevel = adapter.uiObj.FindChild("colonizeLevel").GetComponent<UILabel>();
        hpBar = adapter.uiObj.FindChild("hpBar").GetComponent<UIProgressBar>();
        lockTween = adapter.uiObj.FindChild("lockTween").GetComponent<UIPlayTween>();
        lockTween.gameObject.SetActive(false);
        duiLoadOver = true;
    }

    public void closeTween(){
        lockTween.gameObject.SetActive(false);
    }

    public void setDuiVisiable(bool b)
    {
        if (property != null)
        {
            property.IsVisiable = b;
        }
    }
    /// <summary>
    /// A member with hp of 0 or below cannot be attacked.
    /// </summary>
    public bool canAttack()
    {
        return corpsData.hp > 0;
    }

    /// <summary>
    /// Health bands: at 0.6 or above there is no fire; from 0.3 up to 0.6 the first effect shows;
    /// above 0 up to 0.3 the second; at 0 or below the third. The array needs at least three
    /// entries.
    /// </summary>
    private void refreshFireEffect(float hpPercent)
    {
        if (fireEffects == null)
        {
            return;
        }
        fireEffects[0].SetActive(hpPercent < 0.6f && hpPercent >= 0.3);
        fireEffects[1].SetActive(hpPercent < 0.3f && hpPercent > 0);
        fireEffects[2].SetActive(hpPercent <= 0);
    }
    public IEnumerator refresh()
    {
        // Waits one short delay, once; if binding still has not happened, the null checks below
        // skip the missing UI parts.
        if (false == this.duiLoadOver)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (corpsData != null)
        {
            if (this.hpBar != null)
            {
                // Casting hpMax to float avoids integer division, so 450 of 1000 gives 0.45, which
                // lights the first fire effect.
                this.hpBar.value = corpsData.hp / (float)corpsData.hpMax;
                refreshFireEffect(this.hpBar.value);
            }
            if (this.inLock != null)
            {
                inLock.SetActive(corpsData.isLock);
            }
            if (roleName != null)
            {
                roleName.text = corpsData.roleName.ToString();
            }
            if (colonizeLevel != null && corpsData.colonizer != null)
            {
                colonizeLevel.text = "LV-" + corpsData.colonizer.Level;
            }
            if (property != null)
            {
                property.IsVisiable = true;
            }
            // The old model is destroyed before loading a new one, so repeated refreshes don't
            // stack copies.
            if (this.shipObject != null)
            {
                Destroy(this.shipObject);
            }
            this.shipObject = ResourcesLoader.loadInstance(corpsData.getMiniColonizer());
            this.shipObject.transform.parent = transform;
            this.shipObject.transform.localPosition = Vector3.zero;

            this.transform.localPosition = new Vector3(corpsData.x, corpsData.y, corpsData.z);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
