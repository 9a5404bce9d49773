using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads, shows, tracks and closes the menu panels (MenuPanelBase, one prefab per Gval.MENUPANEL
/// at Resources/Prefabs/Menu/Panels/&lt;MENUPANEL name&gt;). Panels are instantiated under this
/// object. A panel registers itself in listPanelActivationOrder in its Awake and takes itself out
/// in close(); a closed panel is destroyed once its hide animation has finished.
/// </summary>
public class MenuPanels : MonoBehaviour
{
	public static MenuPanels instance;

	const string panelPrefabPath = "Prefabs/Menu/Panels/";

	public enum ActionOnLoadDone
	{
		None,                   // only load (cache) the prefab
		InstantiateShowAnimated // instantiate it, hand it the argument and show it
	}

	// The panel that was shown last; reset by MenuPanelBase.close().
	public struct PanelInfo
	{
		public Gval.MENUPANEL panel;
		public MenuPanelBase instance;
		public string arg;
	}

	[System.NonSerialized]
	public List<Gval.MENUPANEL> listPanelActivationOrder = new List<Gval.MENUPANEL>();
	[System.NonSerialized]
	public PanelInfo currentActivePanelInfo;

	class LoadRequest
	{
		public Gval.MENUPANEL panel;
		public ResourceRequest request;
		public ActionOnLoadDone action;
		public string arg;
	}

	readonly Dictionary<Gval.MENUPANEL, MenuPanelBase> instances = new Dictionary<Gval.MENUPANEL, MenuPanelBase>();
	readonly Dictionary<Gval.MENUPANEL, Transform> loadedPrefabs = new Dictionary<Gval.MENUPANEL, Transform>();
	readonly List<LoadRequest> loading = new List<LoadRequest>();

	void Awake()
	{
		instance = this;
	}

	void Update()
	{
		// finish asynchronous loads
		for (int i = 0; i < loading.Count; i++)
		{
			LoadRequest req = loading[i];
			if (!req.request.isDone)
				continue;
			loading.RemoveAt(i);
			i--;
			Transform prefab = req.request.asset as Transform;
			if (prefab == null)
			{
				Debug.LogWarning("MenuPanels: no panel prefab for " + req.panel);
				continue;
			}
			loadedPrefabs[req.panel] = prefab;
			loadDone(req.panel, req.action, req.arg);
		}

		// destroy closed panels once they are hidden
		List<MenuPanelBase> closed = null;
		foreach (KeyValuePair<Gval.MENUPANEL, MenuPanelBase> pair in instances)
		{
			MenuPanelBase p = pair.Value;
			if (p == null || p.inOrderList)
				continue;
			if (p.animatedMenuElement != null && p.animatedMenuElement.animating)
				continue;
			if (closed == null)
				closed = new List<MenuPanelBase>();
			closed.Add(p);
		}
		if (closed != null)
		{
			for (int i = 0; i < closed.Count; i++)
			{
				Destroy(closed[i].gameObject);
			}
		}
	}

	// immediately: load with Resources.Load in this call instead of Resources.LoadAsync
	public void loadPanelPrefab(Gval.MENUPANEL panel, bool immediately, ActionOnLoadDone action, string arg)
	{
		Transform prefab;
		if (loadedPrefabs.TryGetValue(panel, out prefab) && prefab != null)
		{
			loadDone(panel, action, arg);
			return;
		}

		string path = panelPrefabPath + panel.ToString();
		if (immediately)
		{
			prefab = Resources.Load<Transform>(path);
			if (prefab == null)
			{
				Debug.LogWarning("MenuPanels: no panel prefab at " + path);
				return;
			}
			loadedPrefabs[panel] = prefab;
			loadDone(panel, action, arg);
			return;
		}

		// a second request for a panel that is still loading only updates what to do with it
		for (int i = 0; i < loading.Count; i++)
		{
			if (loading[i].panel == panel)
			{
				loading[i].action = action;
				loading[i].arg = arg;
				return;
			}
		}

		LoadRequest req = new LoadRequest();
		req.panel = panel;
		req.request = Resources.LoadAsync<Transform>(path);
		req.action = action;
		req.arg = arg;
		loading.Add(req);
	}

	void loadDone(Gval.MENUPANEL panel, ActionOnLoadDone action, string arg)
	{
		if (action != ActionOnLoadDone.InstantiateShowAnimated)
			return;

		// only one instance of a panel at a time (closing the old one unloads the prefab)
		Transform prefab = loadedPrefabs[panel];
		MenuPanelBase old;
		if (instances.TryGetValue(panel, out old) && old != null)
		{
			instances.Remove(panel);
			old.destroy();
		}

		Transform t = Instantiate(prefab);
		t.SetParent(transform, false);
		MenuPanelBase p = t.GetComponent<MenuPanelBase>();
		if (p == null)
		{
			Debug.LogWarning("MenuPanels: prefab of " + panel + " has no MenuPanelBase");
			Destroy(t.gameObject);
			return;
		}
		instances[panel] = p;
		p.arg = arg ?? string.Empty;

		PanelInfo info = new PanelInfo();
		info.panel = panel;
		info.instance = p;
		info.arg = p.arg;
		currentActivePanelInfo = info;

		p.show();
	}

	public void showPanelAsync(Gval.MENUPANEL panel)
	{
		loadPanelPrefab(panel, false, ActionOnLoadDone.InstantiateShowAnimated, string.Empty);
	}

	public void showPanel(Gval.MENUPANEL panel)
	{
		loadPanelPrefab(panel, true, ActionOnLoadDone.InstantiateShowAnimated, string.Empty);
	}

	public void closePanel(Gval.MENUPANEL panel)
	{
		// a load still waiting is dropped too
		for (int i = loading.Count - 1; i >= 0; i--)
		{
			if (loading[i].panel == panel)
				loading.RemoveAt(i);
		}

		MenuPanelBase p;
		if (instances.TryGetValue(panel, out p) && p != null && p.inOrderList)
		{
			p.close();
		}
	}

	public void closeAllPanels()
	{
		List<MenuPanelBase> open = new List<MenuPanelBase>(instances.Values);
		for (int i = 0; i < open.Count; i++)
		{
			if (open[i] != null && open[i].inOrderList)
				open[i].close();
		}
	}

	public bool isPanelActive(Gval.MENUPANEL panel)
	{
		MenuPanelBase p;
		return instances.TryGetValue(panel, out p) && p != null && p.inOrderList;
	}

	public bool isPanelActiveOrLoading(Gval.MENUPANEL panel)
	{
		if (isPanelActive(panel))
			return true;
		for (int i = 0; i < loading.Count; i++)
		{
			if (loading[i].panel == panel)
				return true;
		}
		return false;
	}

	// the open instance of the panel, or null
	public MenuPanelBase getInstance(Gval.MENUPANEL panel)
	{
		MenuPanelBase p;
		if (instances.TryGetValue(panel, out p) && p != null && p.inOrderList)
			return p;
		return null;
	}

	// the panel that became active last and is still open, or null
	public MenuPanelBase getTopInstance()
	{
		for (int i = listPanelActivationOrder.Count - 1; i >= 0; i--)
		{
			MenuPanelBase p = getInstance(listPanelActivationOrder[i]);
			if (p != null)
				return p;
		}
		return null;
	}

	public void removePanelFromActivationList(MenuPanelBase panel)
	{
		listPanelActivationOrder.Remove(panel.myPanel);
	}

	public void unloadPanelPrefab(Gval.MENUPANEL panel)
	{
		loadedPrefabs.Remove(panel);
		MenuPanelBase p;
		if (instances.TryGetValue(panel, out p) && p != null && p.callClearUnusedAssets)
		{
			Resources.UnloadUnusedAssets();
		}
	}

	public void panelDestroyed(MenuPanelBase panel)
	{
		if (panel.inOrderList)
		{
			listPanelActivationOrder.Remove(panel.myPanel);
		}
		foreach (KeyValuePair<Gval.MENUPANEL, MenuPanelBase> pair in instances)
		{
			if (pair.Value == panel)
			{
				instances.Remove(pair.Key);
				break;
			}
		}
	}
}
