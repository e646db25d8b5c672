/*
 * Keeps one Item for its game object and raises OnItemChanged with the new item, or with null from
 * ClearItem, whenever it is replaced. It also exposes the transforms that items are placed under
 * and fire from.
 */
using System;
using UnityEngine;

public class ItemHolder : MonoBehaviour
{
	[Header("Settings")]
	[SerializeField] private Transform itemContainer;
    [SerializeField] private Transform itemCenter;


    private bool isPlayer;
	private Item item;

	public class OnItemChangedEventArgs : EventArgs
	{
		public Item item;
	}
	public event EventHandler<OnItemChangedEventArgs> OnItemChanged;

	
	private void Start()
	{
		// Compared once in Start, so Player.Instance must already be set by then.
		isPlayer = gameObject == Player.Instance.gameObject;
	}

	public Transform GetItemContainer()
    {
        return itemContainer;
    }
    public Transform GetItemCenter()
    {
		return itemCenter;
    }

	public Item GetItem()
	{
		return item;
	}

	public void SetItem(Item item)
	{
		this.item = item;
		OnItemChanged?.Invoke(this, new OnItemChangedEventArgs {item = item});
	}

	public void ClearItem()
	{
		SetItem(null);
	}

	public bool HasItem()
	{
		return item != null;
	}

	public bool IsPlayer()
	{
		return isPlayer;
	}
}
