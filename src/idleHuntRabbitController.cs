/*
 * Drives a rabbit that runs from a hero across a NavMesh. Enabling it clears its targets, sets 1.5
 * times the manager's base flee speed, starts fleeing after 0.6 seconds and makes it catchable
 * after the manager's invincible time. startFlee sets the first destination, either away from
 * heroFleeTarget or to tutorialHeroTarget. Update then picks a new point each time the agent
 * arrives. Disabling cancels both pending calls and turns off the collider.
 */
using UnityEngine;
using UnityEngine.AI;

public class idleHuntRabbitController : MonoBehaviour
{
    public GameObject heroFleeTarget;
	protected NavMeshAgent navMeshAgent;
	public float arriveDistance = 0.01f;
	public float lookAheadDistance = 5;
	public bool isFleeStart;
	public Animator rebbitAnimator;
	public GameObject flashPart;
	public GameObject tutorialHeroTarget;
	
    private void Start()
    {
	}

	private void OnEnable()
	{
		isFleeStart = false;
		tutorialHeroTarget = null;
		heroFleeTarget = null;
		rebbitAnimator = GetComponent<Animator>();
		navMeshAgent = GetComponent(typeof(NavMeshAgent)) as NavMeshAgent;

		// 兔子逃跑速度是1.5倍增加
		navMeshAgent.speed = idleHeroGameManager.Instance.baseRabbitFleeSpeed * 1.5f;
		Invoke("startFlee", 0.6f);
		Invoke("canBeCatch", idleHeroGameManager.Instance.baseRabbitInvincibleTime);
		
		// 开启兔子无敌气泡特效
		flashPart.GetComponent<DG.Tweening.DOTweenAnimation>().DORestart();
	}

	private void OnDisable()
	{
		// Stops a pending startFlee or canBeCatch from firing after the rabbit is disabled.
		CancelInvoke();

		// 关闭兔子碰撞
		GetComponent<BoxCollider>().enabled = false;
	}

	public void canBeCatch()
	{
		// 开启兔子碰撞
		GetComponent<BoxCollider>().enabled = true;

		// 关闭兔子无敌气泡特效
		flashPart.GetComponent<DG.Tweening.DOTweenAnimation>().DOPause();
		flashPart.GetComponent<SkinnedMeshRenderer>().material.color = new Color(1f, 1f, 1f, 0.5f);
		
		// 兔子结束1.5倍速度
		navMeshAgent.speed = idleHeroGameManager.Instance.baseRabbitFleeSpeed;
	}

	public void startFlee()
	{
		isFleeStart = true;
		rebbitAnimator.SetBool("isRunning", true);
		rebbitAnimator.SetBool("isJumping", false);
		
		if (heroFleeTarget)
		{
			baseSetDestination(Target());
		}
		else if (tutorialHeroTarget)
		{
			baseSetDestination(tutorialHeroTarget.transform.position);
		}
	}

	
	public void stopFlee()
	{
		isFleeStart = false;
		rebbitAnimator.SetBool("isRunning", false);
		rebbitAnimator.SetBool("isJumping", true);
	}
	
	private void OnTriggerEnter(Collider c)
	{
	}


	private void Update()
    {
	    if (isFleeStart && HasArrived())
	    {
		    SetDestination(Target());
		    return;
		}
	}

	private Vector3 Target()
	{
		// Projects lookAheadDistance straight away from the hero; rabbit at (0,0,0), hero at
		// (3,0,4), distance 5 gives (-3,0,-4).
		return transform.position + (transform.position - heroFleeTarget.transform.position).normalized * lookAheadDistance;
	}
	
	protected bool SetDestination(Vector3 destination)
	{
		if (!SamplePosition(destination)) {
			return false;
		}

		return baseSetDestination(destination);
	}

	protected bool baseSetDestination(Vector3 destination)
	{
		navMeshAgent.isStopped = false;
		return navMeshAgent.SetDestination(destination);
	}

	protected bool SamplePosition(Vector3 position)
	{
		NavMeshHit hit;
		// A point with no NavMesh within twice the agent height is rejected, so the rabbit stays
		// arrived and Update retries next frame.
		return NavMesh.SamplePosition(position, out hit, navMeshAgent.height * 2, NavMesh.AllAreas);
	}

	protected bool HasArrived()
	{
		// With only a tutorial target, the rabbit never counts as arrived, so Update never calls
		// Target(), which needs heroFleeTarget.
		if (heroFleeTarget == null) {
			return false;
		}

		var remainingDistance = 0f;
		if (navMeshAgent.pathPending) {
			// A path still being computed never counts as arrived.
			remainingDistance = float.PositiveInfinity;
		} else {
			remainingDistance = navMeshAgent.remainingDistance;
		}

		return remainingDistance <= arriveDistance;
	}
}
