using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inactive copies of a prefab kept under one parent. It grows when every copy is in use and
/// shrinks back to its first size on request.
/// </summary>
public class BasicPool
{
	private GameObject prefab;
	private string name;
	private int size;
	private Transform parent;
	private List<GameObject> items = new List<GameObject>();

	public BasicPool(GameObject prefab, string name, int size, Transform parent)
	{
		this.prefab = prefab;
		this.name = name;
		this.size = size;
		this.parent = parent;

		for (int i = 0; i < size; i++)
		{
			AddItem();
		}
	}

	/// <summary>
	/// Returns an inactive copy, making a new one when none is free. The caller activates it.
	/// </summary>
	public GameObject GetNextInactive()
	{
		foreach (GameObject item in items)
		{
			if (!item.activeSelf)
			{
				return item;
			}
		}
		return AddItem();
	}

	/// <summary>
	/// Destroys the inactive copies made beyond the first size.
	/// </summary>
	public void ResetPoolSize()
	{
		for (int i = items.Count - 1; i >= size; i--)
		{
			if (!items[i].activeSelf)
			{
				Object.Destroy(items[i]);
				items.RemoveAt(i);
			}
		}
	}

	private GameObject AddItem()
	{
		GameObject item = Object.Instantiate(prefab);
		item.name = name + " " + items.Count;
		item.transform.parent = parent;
		item.SetActive(false);
		items.Add(item);
		return item;
	}
}
