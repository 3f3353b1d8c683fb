/*
 * A pooled projectile that moves by translating its transform each physics step. init copies the
 * weapon's stats and the firing side; OnEnable restarts the lifetime clock each time the pool
 * reactivates it. Each step it overlap-tests a small sphere on enemyLayer. The first qualifying
 * collider gets an OnAmmoHit message, then splash hits go to the opposing side's list, and the
 * bullet is returned to the pool and a hit effect is rented. When lifetime runs out or the battle
 * ends, it is returned without hitting.
 */
using UnityEngine;
using Exploder;
using Exploder.Utils;
/// <summary>
/// Contract for ammo set up from the firing weapon and ship before flight.
/// </summary>
public abstract class AmmoAble : MonoBehaviour {

    public abstract void init(Weapon srcWeapon, ShipBehaviour ship);
}
public class AmmoBulletBehaviour : AmmoAble {
    Weapon src;
    
    float startTime;
    public float lifeTime;
    public float speed;

    public LayerMask enemyLayer;
    string ammoType;
    ParticleSystem[] particles;
    bool isAttacker = false;
    [HideInInspector]
    float colliderRadius = 0.1f;
    Transform _localTransforom;
    public override void init(Weapon src, ShipBehaviour ship) {
        isAttacker = ship.isAttacker;
        ammoType=src.ammoType;
        this.src = src;
        lifeTime = src.lifeTime;
        speed = src.speed;
    }
    
    void clearParticle() {
        if (particles != null && particles.Length > 0) {
            for (int i = 0; i < particles.Length; i++) {
                particles[i].Stop(true);
                particles[i].Clear(true);
            }
        }
    }

    void bulletUpdate() {
        if (src == null) {
            return;
        }
        // Lifetime uses fixedTime, the same clock startTime is taken from.
        if ( Time.fixedTime - startTime < lifeTime && BattleScene.InBattle) {
            _localTransforom.Translate(Vector3.forward * speed * Time.fixedDeltaTime);

            Collider[] findObjs = Physics.OverlapSphere(transform.position, colliderRadius, enemyLayer);
            if (findObjs.Length > 0) {
                foreach (Collider c in findObjs) {
                    if (c.gameObject == gameObject) {
                        continue;
                    }
                    // Colliders whose tag equals this object's name are skipped, as is the bullet
                    // itself.
                    if (c.transform.tag.Equals(gameObject.name)) {
                        continue;
                    }
                    //音を出す
                    if (!string.IsNullOrEmpty(src.HitSound)) {
                        SoundKit.playSound(transform.position, src.HitSound);
                    }
                    HitEvent hit = new HitEvent(transform.position, src.atk, src.armorBreakFactor, src.attackType,src.effectSid);
                    c.gameObject.SendMessage("OnAmmoHit", hit, SendMessageOptions.DontRequireReceiver);

                    //もし広域がHITした場合
                    if (src.hitRadius > 0) {
                        GameObject[] enemys = null;
                        if (isAttacker) {
                            enemys = BattleSceneBehaviour.Defenders.ToArray();
                        } else {
                            enemys = BattleSceneBehaviour.Attackers.ToArray();
                        }
                        foreach (GameObject defender in enemys) {
                            // The directly hit object is excluded here so it is not damaged twice.
                            if (defender == null || !defender.activeSelf || defender == c.gameObject) {
                                continue;
                            }
                            float distToObj = transform.DistanceTo(defender.transform.position);
                            if (distToObj < src.hitRadius) {
                                // Splash falls off linearly to zero at the edge: atk 100, hitDecay
                                // 0.5, hitRadius 10 and distance 4 give 100 × 0.5 × 6/10 = 30.
                                hit = new HitEvent(transform.position, src.atk * (src.hitDecay * (src.hitRadius - distToObj) / src.hitRadius), src.armorBreakFactor, src.attackType,src.effectSid);
                                defender.SendMessage("OnAmmoHit", hit, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                    clearBullet();
                    //弾が消えたのでエフェクト表示
                    ResourcesLoader.rentObject(src.hitEffect, hit.hitPostion, Quaternion.identity);
                    
                    // Returning after the first hit limits each bullet to one direct hit.
                    return;
                }
            }

        } else {
            clearBullet();
        }
        return;
    }
    void clearBullet() {

        //オブジェクトプールに回収する
        ResourcesLoader.returnObjectByName(ammoType, gameObject);
        clearParticle();
        gameObject.SetActive(false);
    }
    void Awake() {
        particles = GetComponentsInChildren<ParticleSystem>();
    }
	// Use this for initialization
	void Start () {
        startTime = Time.fixedTime;
        _localTransforom = transform;
    }
	void OnEnable() {
        // Start runs once per object, so pooled reuse relies on this reset to give each flight its
        // full lifetime.
        startTime = Time.fixedTime;
    }
	void FixedUpdate () {
        if (!gameObject.activeSelf) {
            return;
        }
        bulletUpdate();
	}


}
