using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// World-map walkers of one theme (TableMap.themeRouteControllers[theme]): for each unlocked level a
/// figure of that level's enemies walks back and forth between the level's button and the next one.
/// levels are the level button positions on the map.
/// </summary>
public class WorldMapRouteController : MonoBehaviour
{
	public Transform[] levels;

	const float walkSpeed = 0.5f; // map units per second

	class Walker
	{
		public Transform t;
		public Vector3 from;
		public Vector3 to;
	}

	readonly List<Walker> spawned = new List<Walker>();

	// remove every walker before the routes are calculated again
	public void reset()
	{
		for (int i = 0; i < spawned.Count; i++)
		{
			if (spawned[i].t != null)
				Destroy(spawned[i].t.gameObject);
		}
		spawned.Clear();
	}

	// levelIndex is 0-based
	public void loadEnemiesForLevel(int levelIndex)
	{
		if (levels == null || levelIndex < 0 || levelIndex >= levels.Length || levels[levelIndex] == null)
			return;

		int theme = System.Array.IndexOf(ProgressPanelsV2.instance.tableMap.themeRouteControllers, this);
		if (theme < 0 || theme >= ResLoad.instance.themeInfos.Length)
			return;
		ThemeInfo themeInfo = ResLoad.instance.themeInfos[theme];
		if (levelIndex >= themeInfo.levels.Length || !ProgressPanelsV2.isLevelUnlocked((int)themeInfo.theme, themeInfo.levels[levelIndex].levelID))
			return;
		ThemeInfo.EnemyConfig[] enemies = themeInfo.levels[levelIndex].enemies;
		if (enemies == null || enemies.Length == 0 || enemies[0].prefab == null)
			return;

		Vector3 start = levels[levelIndex].position;
		Vector3 end = levelIndex + 1 < levels.Length && levels[levelIndex + 1] != null ? levels[levelIndex + 1].position : start + Vector3.right * 2f;

		Transform walker = Instantiate(enemies[0].prefab, start, Quaternion.identity);
		// a figure only: its in-level scripts (AI, weapons) go; its ObjectGlobalInfo, body and collider
		// stay for a tap, which LevelSelectClickable turns into a koin and a ragdoll
		MonoBehaviour[] scripts = walker.GetComponents<MonoBehaviour>();
		for (int i = 0; i < scripts.Length; i++)
		{
			if (!(scripts[i] is ObjectGlobalInfo))
				DestroyImmediate(scripts[i]);
		}
		walker.GetComponent<Rigidbody>().isKinematic = true; // walked by this controller, not by physics
		walker.gameObject.AddComponent<LevelSelectClickable>();
		walker.SetParent(transform, true);
		walker.LookAt(end);
		Animator anim = walker.GetComponent<Animator>();
		if (anim != null)
			anim.SetFloat("walkspeed", 1f);

		Walker w = new Walker();
		w.t = walker;
		w.from = start;
		w.to = end;
		spawned.Add(w);
	}

	// true when the walker was one of this controller's (it is turned into a ragdoll by the caller)
	public bool removeSpawned(Transform walker)
	{
		for (int i = 0; i < spawned.Count; i++)
		{
			if (spawned[i].t == walker)
			{
				spawned.RemoveAt(i);
				return true;
			}
		}
		return false;
	}

	void Update()
	{
		for (int i = 0; i < spawned.Count; i++)
		{
			Walker w = spawned[i];
			if (w.t == null)
				continue;
			w.t.position = Vector3.MoveTowards(w.t.position, w.to, walkSpeed * Time.deltaTime);
			if ((w.t.position - w.to).sqrMagnitude < 0.0001f)
			{
				Vector3 back = w.from;
				w.from = w.to;
				w.to = back;
				w.t.LookAt(w.to);
			}
		}
	}
}
