/*
 * After a three-second wait, clones the ship templates whose ids are set in the inspector and
 * spawns an object for each. Each ship is reset, tagged "0" and added to the attacker or defender
 * list. The coroutine then switches the battle scene into its wargame state.
 */
using UnityEngine;
using System.Collections;

public class BattleTest : MonoBehaviour
{
    public short[] attackerSids;

    public short[] defendersSids;

    void Awake()
    {      
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(startTest());
    }

    IEnumerator startTest()
    {
        yield return new WaitForSeconds(3);
        Debug.Log("--startTest--");
        // Ships spawn only when both arrays are set, but the state switch at the end happens
        // either way.
        if (this.attackerSids != null && this.defendersSids != null)
        {
            foreach (short sb in attackerSids)
            {
                // getInstance returns a clone of the template, or null for an unknown id, so each
                // spawned ship gets its own copy.
                Ship ship = (SampleFactory.shipSample.getInstance(sb)) as Ship;
                ShipBehaviour shipBehaviour = ShipBehaviour.loadShipObject(ship);
                if (shipBehaviour != null)
                {
                    shipBehaviour.ship.reset();
                    shipBehaviour.gameObject.tag = "0";
                    BattleSceneBehaviour.Attackers.Add(shipBehaviour.gameObject);
                }
                else
                {
                    Debug.Log("load ship=" + ship);
                }
            }
            foreach (short sb in defendersSids)
            {
                Ship ship = (SampleFactory.shipSample.getInstance(sb)) as Ship;
                ShipBehaviour shipBehaviour = ShipBehaviour.loadShipObject(ship);
                if (shipBehaviour != null)
                {
                    shipBehaviour.ship.reset();
                    shipBehaviour.gameObject.tag = "0";
                    BattleSceneBehaviour.Defenders.Add(shipBehaviour.gameObject);
                }
                else
                {
                    Debug.Log("load ship=" + ship);
                }
            }
        }

        BattleScene.sceneState = BattleScene.BattleState.BATTLE_WARGAME;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
