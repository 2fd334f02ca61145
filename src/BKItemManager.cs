/*
 * Builds BKItem instances from the item table that Initialize takes from the scene's BKTable;
 * Initialize must run before CreateItem.
 */
using UnityEngine;
using System.Collections;

public class BKItemManager : ScriptableObject
{
	private Hashtable _itemTable;

	public void Initialize()
	{
		_itemTable = FindObjectOfType<BKTable>()._itemTable;
	}
	public BKItem CreateItem(int code_)
	{
		BKItem itemInstance = null;
		
		itemInstance = CreateInstance<BKItem>();

		if(itemInstance == null)
		{
			return null;
		}
		
		itemInstance.Initialize((BKItemTable)_itemTable[code_]);
		
		return itemInstance;
	}
}
