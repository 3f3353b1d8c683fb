/*
 * Places the ships of one formation of a fleet, chosen by fleetIndex, into a grid under this
 * object and queues them for battle. initFleet loads a ship object for each occupied slot and
 * enqueues the ships by W, highest first. JumpOneShip launches them one at a time, while JumpFleet
 * launches all queued ships in three waves. clear resets the object for another fleet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class GroupBehaviour : MonoBehaviour
{
    /// <summary>
    /// Ships waiting to jump, highest W first; both jump methods take ships out of it.
    /// </summary>
    public Queue<ShipBehaviour> ships = new Queue<ShipBehaviour>();

    /// <summary>
    /// Fixed slot spacing per axis.
    /// </summary>
    private Vector3 size = new Vector3(4, 2, 2);
    private Vector3 scale = new Vector3(1, 1, 1);
    public Fleet fleet;
    public bool inBattle;
    public int fleetIndex;

    public int RemainShipCount()
    {
        return ships.Count;
    }

    public void clear()
    {
        this.fleet = null;
        this.transform.position = Vector3.zero;
        this.transform.rotation = Quaternion.identity;
        this.inBattle = false;
        this.ships.Clear();
    }

    /// <summary>
    /// Returns without change if the fleet or its formations are missing or fleetIndex is out of
    /// range. Centring uses integer halves: with L = 3, widthExcess = 1 * 4 = 4, so x offsets are
    /// -4, 0 and 4. With W = 3, z offsets are -2, 0 and 2.
    /// </summary>
    public void initFleet(Fleet fleet, bool isAttacker, bool showNow)
    {

        if (fleet == null || fleet.formations == null)
            return;

        if (this.fleetIndex >= fleet.formations.Length)
            return;
        this.fleet = fleet;
        Formation formation = fleet.formations[this.fleetIndex];

        formation.inBattle = true;
        this.inBattle = true;

        float widthExcess = (formation.L / 2) * size.x * scale.x;
        float heightExcess = (formation.H / 2) * size.y * scale.y;
        float depthExcess = (formation.W / 2) * size.z * scale.z;

        List<ShipBehaviour> tmp = new List<ShipBehaviour>();
        for (int h = 0; h < formation.H; h++)
        {
            float y = this.transform.position.y + Mathf.Abs(h * size.y * scale.y) - heightExcess;
            for (int x = 0; x < formation.L; x++)
            {
                float x1 = this.transform.position.x + Mathf.Abs(x * size.x * scale.x) - widthExcess;
                for (int z = 0; z < formation.W; z++)
                {
                    float z1 = this.transform.position.z + Mathf.Abs(z * size.z * scale.z) - depthExcess;
                    Vector3 refPosList = new Vector3(x1, y, z1);
                    formation.units[h, x, z].setLocation(h, x, z);
                    // Slots whose ShipSid has no ship in the fleet are skipped.
                    Ship s = fleet.getShip(formation.units[h, x, z].ShipSid);
                    if (s != null)
                    {
                        s.reset();
                        ShipBehaviour sb = ShipBehaviour.loadShipObject(s);
                        sb.gameObject.hideFlags = HideFlags.None;
                        sb.gameObject.GetComponent<TorleVan.Camera.TBOrbitAdapter>().enabled = false;
                        sb.gameObject.name = "atk[" + this.fleetIndex + "]" + h + x + z;

                        sb.init(formation.units[h, x, z], refPosList, isAttacker, formation.bindBldType);

                        sb.transform.parent = this.transform;
                        // When showNow is false, the ship stays hidden until shipJump activates
                        // it.
                        sb.gameObject.SetActive(showNow);
                        tmp.Add(sb);
                    }
                }
            }
        }
        // Sorts highest W first. List.Sort is unstable, so ships with equal W may come out in any
        // order.
        tmp.Sort(delegate(ShipBehaviour x, ShipBehaviour y)
        {
            if (x.W > y.W)
                return -1;
            else if (x.W == y.W)
                return 0;
            else
                return 1;
        });
        foreach (ShipBehaviour sb in tmp)
        {
            ships.Enqueue(sb);
        }
        tmp.Clear();
    }

   // Use this for initialization
    void Start()
    {

    }

    Transform jumpTarget;
    /// <summary>
    /// Launches the next queued ship with power 3000 and returns its object, or null when the queue
    /// is empty. The target is stored for shipJump.
    /// </summary>
    public GameObject JumpOneShip(Transform target)
    {
        jumpTarget = target;

        if (ships.Count > 0)
        {
            ShipBehaviour sb = ships.Dequeue();
            this.shipJump(sb, 3000.0f);
            return sb.gameObject;
        }
        return null;
    }

    public void JumpFleet(Transform target)
    {
        jumpTarget = target;
        StartCoroutine(jumpAllShips());
    }

    /// <summary>
    /// Empties the queue up front. It then launches W 2 ships at power 3000, W 1 at 3200 and W 0 at
    /// 3400, with 0.1 seconds between waves.
    /// </summary>
    IEnumerator jumpAllShips()
    {

        ShipBehaviour[] all = ships.ToArray();
        ships.Clear();
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].W == 2)
            {
                this.shipJump(all[i], 3000.0f);
            }
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].W == 1)
            {
                this.shipJump(all[i], 3200.0f);
            }
        }
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < all.Length; i++)
        {
            if (all[i].W == 0)
            {
                this.shipJump(all[i], 3400.0f);
            }
        }
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Detaches the ship from the group, frees its rigidbody, makes its collider solid and turns it
    /// toward jumpTarget. It then plays the jump sound, parented to the ship, before jumping. One
    /// of the jump methods must set jumpTarget first.
    /// </summary>
    void shipJump(ShipBehaviour ship, float jumpPower)
    {
        if (ship != null)
        {
            ship.gameObject.SetActive(true);
            ship.gameObject.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

            ship.changeCampColor(true);
            ship.transform.parent = null;

            ship.transform.LookAt(jumpTarget);
            ship.gameObject.GetComponent<Collider>().isTrigger = false;


            GameObject sd = SoundKit.playSound(ship.transform.position, ship.ship.jumpSound);
            sd.transform.parent = ship.transform;
            ship.jump(jumpPower);
        }
    }
}
