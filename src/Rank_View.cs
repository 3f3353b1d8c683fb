/*
 * Ranking panel: Awake creates and binds its Rank_Model, and a coroutine updates the refresh
 * countdown every second while the panel is enabled. show requests only the lists not yet
 * received, then switches to the player tab.
 */
using UnityEngine;
using System.Collections;
using TorleVan.UI;
using TorleVan.Net;

public class Rank_View : UIInterface
{
    private Rank_Model model;
    protected void Awake()
    {
        model = new Rank_Model(this);
        initContext(model);
    }
	
	void OnDisable()
	{
		StopAllCoroutines ();
	}
    void OnEnable() 
	{
		StartCoroutine (refreshShow ());
	}


    // Use this for initialization
    void Start()
    {
        // Marks all four lists as not loaded, so the next show requests each of them.
        model.PRG_loadOver = model.PRL_loadOver = model.CRG_loadOver = model.CRL_loadOver = false;
    }

    void sendRankListRq()
    {
        if( !model.PRG_loadOver )
            model.sendRankRsq(1, 1);
        if (!model.PRL_loadOver)
            model.sendRankRsq(1, 2);
        if (!model.CRG_loadOver)
            model.sendRankRsq(2, 1);
        if (!model.CRL_loadOver)
            model.sendRankRsq(2, 2);
    }

    IEnumerator refreshShow()
    {
        while (true)
        {
            if (Player.player != null)
            {
                model.refreshMissionTime();
            }
            yield return new WaitForSeconds(1);
        }
    }

    public override void show() {
        sendRankListRq();
        model.SwitchToPlayerRank();
        base.show();
    }
    public override void hide() { base.hide(); }
    public override void back() { UIManager.switchTo(UiTag.MainScreen); }
}
