/*
 * Each frame this casts a ray from the main camera through this UI element's screen position and
 * tints its Image: white by default, green over a collider tagged "animalsBody", red over one
 * tagged "animalsHead". During fury it makes the current hero throw whenever the animator is not
 * already in its "attack" state. Any hit point becomes the hero's throw target. Last, the element
 * is clamped to the screen rectangle.
 */
using UnityEngine;
using UnityEngine.UI;

public class aimPointController : MonoBehaviour
{
	Ray ray; //射线
	bool isHit;
	private Vector3 VIEW_PORT_LEFT_BOTTOM;
	private Vector3 VIEW_PORT_RIGHT_TOP;
	private Vector3 clampPos;
	// Start is called before the first frame update
	void Start()
	{
		VIEW_PORT_LEFT_BOTTOM = new Vector3(0, 0, 0);
		// Bounds are screen pixels read once at Start, the same space ScreenPointToRay uses.
		VIEW_PORT_RIGHT_TOP = new Vector3(Screen.width, Screen.height, 0);
		clampPos = Vector3.zero;
	}

	// Update is called once per frame
	void Update()
	{
		ray = Camera.main.ScreenPointToRay(transform.position);
		//绘制射线 从射线的origin投射 + direction×10f长度矢量
		Debug.DrawRay(ray.origin, ray.direction * 10f, Color.red); //绘制射线，方便在scene视图观察射到了哪些物体
		RaycastHit hit;//射线击中物体的碰撞信息（位置、法线、物体标签等）
		isHit = Physics.Raycast(ray, out hit);
		// Reset every frame so a tint only lasts while the ray stays on a tagged collider.
		GetComponent<Image>().color = Color.white;
		if (isHit)
		{
			if (hit.collider.tag == "animalsBody")
			{
				GetComponent<Image>().color = Color.green;
				if (idleHeroGameManager.Instance.isFuryStart)
				{
					if (!idleHeroGameManager.Instance.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("attack"))
					{
						idleHeroGameManager.Instance.currHero.shotSpear();
					}
				}
			}
			else if (hit.collider.tag == "animalsHead")
			{
				GetComponent<Image>().color = Color.red;
				if (idleHeroGameManager.Instance.isFuryStart)
				{
					if (!idleHeroGameManager.Instance.currHero.heroAnimatior.GetCurrentAnimatorStateInfo(0).IsName("attack"))
					{
						idleHeroGameManager.Instance.currHero.shotSpear();
					}
				}
			}
			// Written for any collider hit, tagged or not; startShotSpear aims the next spear at
			// it.
			idleHeroGameManager.Instance.currHero.hitPointPos = hit.point;
		}
		// Clamping comes after the raycast, so this frame's ray used the unclamped position; e.g.
		// x = -20 becomes 0, x = Screen.width + 5 becomes Screen.width.
		clampPos.x = Mathf.Clamp(transform.position.x, VIEW_PORT_LEFT_BOTTOM.x, VIEW_PORT_RIGHT_TOP.x);
		clampPos.y = Mathf.Clamp(transform.position.y, VIEW_PORT_LEFT_BOTTOM.y, VIEW_PORT_RIGHT_TOP.y);
		transform.position = clampPos;
	}
}
