/*
 * Drives a pooled spear along a hand-computed arc and settles what happens when it lands.
 * startSpearFly must be called first: it fixes damage, vertical launch speed, pitch angle and
 * direction, which Update then steps each frame while no hit flag is set. OnCollisionEnter sets
 * those flags, deals damage or reward on creatures, and either sticks the spear to what it hit or
 * hands it to the Rigidbody. OnEnable and OnDisable undo that per-use state between pool spawns,
 * and autoDisappear returns the spear to the pool.
 */
using UnityEngine;
using DarkTonic.CoreGameKit;
using System.Collections.Generic;


/**
 * Projectile 物体的抛物线飞行
 *  @param 初速度的方向 以及 大小
 * 
 * 涉及物理知识：加速度 方向 大小.
 * 物体运动和 加速度的关系.
 * 
 * 物体运动 是根据物体具有的 速度方向和 速度大小.
 * 
 * 而速度的方向和大小 会收到 加速度的影响.
 * 
 * 匀减速运动.
 * 
 */
public class Bullets : MonoBehaviour {
	public float speed = 10f;
	public const float g = 9.8f;

	public Vector3 target;
	public idleHeroGameManager.spearAttrib attrib;
	/// <summary>
	/// Any one of these three flags stops Update's flight and blocks later creature hits; OnDisable
	/// clears all three.
	/// </summary>
	public bool isHited;
	public bool isHitGround;
	public bool isPitched;
	void Start () {
	}
	
	private float verticalSpeed;
    private Vector3 moveDirection;
	private float angleSpeed;
	private float angle;
	private float time;
	private void OnDisable(){
		isHited = false;
		isHitGround = false;
		isPitched = false;
		CancelInvoke("autoDisappear");
		if(GetComponent<Rigidbody>() != null){
			GetComponent<Rigidbody>().isKinematic = true;
		}
	}

	/// <summary>
	/// Runs on each pool spawn, so it restores what a previous hit removed: the disabled collider,
	/// the destroyed Rigidbody and the trail.
	/// </summary>
	void OnEnable(){
		Invoke("autoDisappear" , 10f);
		// Damage base is reset here, so startSpearFly must come after enabling for currAttack to
		// use it.
		attrib.baseAttack = 1.2f;
		GetComponent<BoxCollider>().enabled = true;
		// 父项挂着 刚体 可能导致子项不断地触发碰撞.

		if(GetComponent<Rigidbody>() == null){
			// Kept kinematic so Update's Translate calls, not physics, move the spear in flight.
			gameObject.AddComponent<Rigidbody>();
			GetComponent<Rigidbody>().isKinematic = true;
		}

		transform.Find ("trail").gameObject.GetComponent<TrailRenderer> ().enabled = true;
	}

	/// <summary>
	///  碰撞到 怪物的处理	
	/// </summary>
	void OnCollisionEnter(Collision c){
		if (c.gameObject.tag == "animalsBody" || c.gameObject.tag == "animalsHead") {
			// Only the first contact counts; a spear that already hit, landed or stuck deals
			// nothing more.
			if(!isPitched && !isHited && !isHitGround){
				
				transform.Find ("trail").gameObject.GetComponent<TrailRenderer> ().enabled = false;

				isHited = true;
				CancelInvoke ("autoDisappear");

                // Weak throws deal no damage: the spear goes non-kinematic and just drops under
                // physics.
                if (speed < idleHeroGameManager.Instance.baseMinPitchPower) {
					GetComponent<Rigidbody> ().isKinematic = false;
				} else {
					float hurtRate = 1.0f;
                    if (c.gameObject.tag == "animalsHead")
                    {
						// Head hits triple damage, e.g. currAttack 12 gives 36.
						hurtRate = 3.0f;
                    }
					if (c.gameObject.GetComponentInParent<BehaviorDesigner.Runtime.Tactical.idleHuntMonsterController>() != null)
					{

                        // On treasure levels the hit adds reward instead of damaging the creature.
                        if (idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TREASURE)
                        {
                            idleHeroGameManager.Instance.addTreasureLevelReward(attrib.currAttack* hurtRate);
                        }
                        else
						{
                            c.gameObject.GetComponentInParent<BehaviorDesigner.Runtime.Tactical.idleHuntMonsterController>().Damage(attrib.currAttack * hurtRate);
                        }
                    }
                    else if (c.gameObject.GetComponentInParent<monsterController>() != null && c.gameObject.GetComponentInParent<monsterController>().attrib.currLife > 0.0f)
                    {
                        c.gameObject.GetComponentInParent<monsterController>().reduceMonsterLife(attrib.currAttack * hurtRate);
                        c.gameObject.GetComponentInParent<monsterController>().spawnTxtEffect(attrib.currAttack * hurtRate, hurtRate);
                    }

                    //reward handle
                    if (idleHeroGameManager.Instance.levelConfigs[idleHeroGameManager.Instance.gameStutasData.gameData.gameLevel - 1].levelType == LEVEL_TYPE.TREASURE) {
						PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform, transform.position, idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform.rotation, null);
					}
					// About one hit in five spawns one of four diamond effects and counts money as
					// true; otherwise a coin effect with false.
					if(Random.Range(0f , 1f) < 0.2f){
						int r = Random.Range(0, 4);
						PoolBoss.Spawn(idleHeroGameManager.Instance.diamondBlastPrefab[r].transform , transform.position , idleHeroGameManager.Instance.diamondBlastPrefab[r].transform.rotation , null);
						
						idleHeroGameManager.Instance.gameAddMoney(1 , true);
						idleHeroGameManager.Instance.uiController.showMoneyEffect(true);
					}else{
						PoolBoss.Spawn(idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform , transform.position , idleHeroGameManager.Instance.rabbitConinBlastPrefab.transform.rotation , null);
						idleHeroGameManager.Instance.gameAddMoney(1, false);
						idleHeroGameManager.Instance.uiController.showMoneyEffect(false);
					}
                    
					// Reparenting to the hit object makes the spear stay in it; with the collider
					// off and Rigidbody destroyed it cannot collide again.
					transform.SetParent (null);
                    transform.SetParent(c.gameObject.transform);
					isPitched = true;
					GetComponent<BoxCollider> ().enabled = false;
					Destroy (GetComponent<Rigidbody> ());
				}
			}
		}else if (c.gameObject.tag == "ground") {
			if (!isPitched) {
				transform.Find ("trail").gameObject.GetComponent<TrailRenderer> ().enabled = false;
				isHitGround = true;
				// Same speed test as for creatures: weak spears fall under physics, strong ones
				// stick into the ground.
				if(speed < idleHeroGameManager.Instance.baseMinPitchPower){
					GetComponent<Rigidbody> ().isKinematic = false;
				}else{
					
					transform.SetParent(null);
					transform.SetParent(c.gameObject.transform);
					Destroy (GetComponent<Rigidbody> ());
				}
				CancelInvoke ("autoDisappear");
				// Replaces the 10 s timer from OnEnable, so a landed spear is despawned 5 s after
				// impact.
				Invoke ("autoDisappear" , 5f);
			}
        }
		// --- 碰撞到 盾牌
		else if (c.gameObject.tag == "animalShield") {
			// Shield hits always deflect: physics takes over whatever the speed, and no damage is
			// dealt.
			transform.Find ("trail").gameObject.GetComponent<TrailRenderer> ().enabled = false;

			isHited = true;
            GetComponent<Rigidbody>().isKinematic = false;
			CancelInvoke ("autoDisappear");
			Invoke ("autoDisappear" , 5f);
		}

	}
		
	public void autoDisappear(){

		// Despawns only spears still listed, so a second call for the same spear does nothing.
		if(idleHeroGameManager.Instance.spearList.Contains(transform)){
			idleHeroGameManager.Instance.spearList.Remove(transform);
			PoolBoss.Despawn(transform);						
		}
		
	}



	/// <summary>
	/// 开始投掷
	/// 设计初始的 角度 和 初速度.
	/// </summary>
	/// <param name="targetPos">Target position.</param>
	public void startSpearFly(Vector3 targetPos){

		time = 0;
		target = targetPos;

		// 获取全程的运动时间
		float t = Vector3.Distance (transform.position, targetPos) / speed;
		// Damage grows with throw speed, e.g. baseAttack 1.2 at speed 10 gives 12.
		attrib.currAttack = attrib.baseAttack * speed;

		// 得到前一半时间
		float t_halfAtt = t / 2;

		if (speed < idleHeroGameManager.Instance.baseMinPitchPower)
		{
			// 以最小的抛物线高度 使其落下
			verticalSpeed = 2.94f;
		}
		else
		{
			// Upward speed chosen to reach zero at half the flight time, so the spear returns to
			// launch height at t; distance 20 at speed 10 gives t 2 and verticalSpeed 9.8.
			verticalSpeed = g * t_halfAtt;
		}


		transform.LookAt (targetPos);
		// In that example atan(9.8/10) is about 44 degrees of upward pitch.
		double a = System.Math.Atan (verticalSpeed / speed);	// 垂直初速度 / 水平速度
		angle = (float)(a * (180.0 / System.Math.PI)); 
		transform.eulerAngles = new Vector3 (-angle , transform.eulerAngles.y , transform.eulerAngles.z);   
		// Pitch turns at this rate so it passes level at the apex and points as far down at t,
		// e.g. 44 degrees per second.
		angleSpeed = angle / t_halfAtt; 
		// Includes any height difference, so after normalizing the horizontal speed is applied
		// along the line to the target.
		moveDirection = targetPos - transform.position; 
    }

	/// <summary>
	/// Update this instance.
	/// 
	/// 对时间的积分==位移 
	/// 垂直运动位移 * 方向
	/// 水平运动位移 * 方向
	/// 
	/// </summary>
	void Update () {
		if(!isHited && !isHitGround && !isPitched){
			
			// Stops moving once within 0.1 of the target, leaving the spear in place until a
			// collision or the despawn timer.
			if(Vector3.Distance(transform.position , target) < 0.1f){
				return;
			}
			time += Time.deltaTime;
			// Vertical speed drops by g each second from its launch value, going negative after
			// the apex.
			float currVerticalSpeed = verticalSpeed - g * time;
			transform.Translate (moveDirection.normalized * speed * Time.deltaTime , Space.World);
			transform.Translate (Vector3.up * currVerticalSpeed * Time.deltaTime , Space.World);
			// Pitch rises linearly from -angle, matching the turn rate set in startSpearFly.
			float tempAngle = -angle + angleSpeed * time;
			transform.eulerAngles = new Vector3 (tempAngle , transform.eulerAngles.y , transform.eulerAngles.z);   
		}
	}

}
