using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;
using lannebex.domain;
using System.Linq;
using System;

/// <summary>
/// Helper class for get/select/split items on the Scene, using ItemSource component
/// </summary>
public static class ItemsHelper
{
	/// <summary>
	/// Add names of newItem to playedItemsNames collection
	/// </summary>
	public static void AddUniqueObjectNamesToList (List<string> playedItemsNames, List<GameObject> newItems)
	{
		// Keeps first-seen order and adds a name only once, even when several objects in newItems
		// share it. Contains is a linear scan, so the cost grows with list size times item count.
		for (int i = 0; i < newItems.Count; i++) {
			GameObject o = newItems [i]; 
			if (!playedItemsNames.Contains (o.name)) {
				playedItemsNames.Add (o.name);
			}
		}
	}

	/// <summary>
	/// Works like AddUniqueObjectNamesToList but is keyed by sprite name. Objects with no Image or
	/// no sprite add nothing.
	/// </summary>
	public static void AddUniqueObjectImageNamesToList (List<string> playedItemsNames, List<GameObject> newItems)
	{
		for (int i = 0; i < newItems.Count; i++) {
			GameObject o = newItems [i];
			Image image = o.GetComponent<Image> ();
			if (null != image && null != image.sprite) {
				string imageName = image.sprite.name;
				if (!playedItemsNames.Contains (imageName)) {
					playedItemsNames.Add (imageName);
				}
			}
		}
	}

	/// <summary>
	/// Splits the items objs by names.
	/// </summary>
	/// <param name="playedItemsNames">Played items names.</param>
	/// <param name="allItems">All items.</param>
	/// <param name="playedItems">Played items.</param>
	/// <param name="nonplayedItems">Nonplayed items.</param>
	public static void SplitItemsObjsByNames (List<string> playedItemsNames, List<GameObject> allItems, List<GameObject> playedItems, List<GameObject> nonplayedItems)
	{
		// Appends to the caller's lists without clearing them first. Matching is by exact
		// GameObject name.
		for (int i = 0; i < allItems.Count; i++) {
			GameObject o = allItems [i];
			if (playedItemsNames.Contains (o.name)) {
				playedItems.Add (allItems [i]);				
			} else {
				nonplayedItems.Add (allItems [i]);
			}
		}
	}

	/// <summary>
	/// Objects lacking an Image or sprite land in neither output list, so the two outputs together
	/// can be shorter than allItems.
	/// </summary>
	public static void SplitItemsObjsByImageNames (List<string> playedItemsNames, List<GameObject> allItems, List<GameObject> playedItems, List<GameObject> nonplayedItems)
	{
		for (int i = 0; i < allItems.Count; i++) {
			GameObject o = allItems [i];
			Image image = o.GetComponent<Image> ();
			if (null != image && null != image.sprite) {
				string imageName = image.sprite.name;
				if (playedItemsNames.Contains (imageName)) {
					playedItems.Add (allItems [i]);				
				} else {
					nonplayedItems.Add (allItems [i]);
				}
			}
		}
	}

	/// <summary>
	/// Removes the list from list.
	/// </summary>
	/// <returns>The list from list.</returns>
	/// <param name="baseList">Base list.</param>
	/// <param name="thingsToRemove">Things to remove.</param>
	public static void RemoveListFromList (List<GameObject> baseList, List<GameObject> thingsToRemove)
	{
		// fast delete from list without resort!
		for (int i = baseList.Count - 1; i >= 0; i--) {
			// Walking backwards means RemoveAt only shifts entries already visited. Every
			// occurrence of a listed object is removed.
			if (thingsToRemove.Contains (baseList [i])) {
				baseList.RemoveAt (i);
			}
		}
	}

	/// <summary>
	/// Gets the elements with name.
	/// </summary>
	/// <returns>The elements with name.</returns>
	/// <param name="list">List.</param>
	/// <param name="name">Name.</param>
	public static List<GameObject> GetElementsWithName (List<GameObject> list, string name)
	{
		List<GameObject> result = new List<GameObject> ();
		for (int i = 0; i < list.Count; i++) {
			// The comparison is ordinal and case-sensitive. A null name throws here unless the
			// list is empty.
			if (name.Equals (list [i].name)) {
				result.Add (list [i]);
			}
		}
		return result;
	}

	public static List<GameObject> GetElementsWithImageName (List<GameObject> list, string ImageName)
	{
		List<GameObject> result = new List<GameObject> ();
		for (int i = 0; i < list.Count; i++) {
			Image image = list [i].GetComponent<Image> ();
			if (null != image && null != image.sprite) {
				string imageName = image.sprite.name;
				if (ImageName.Equals (imageName)) {
					result.Add (list [i]);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Gets the elements names.
	/// </summary>
	/// <returns>The elements names.</returns>
	/// <param name="list">List.</param>
	public static List<string> GetElementsNames (List<GameObject> list)
	{
		List<string> result = new List<string> ();
		for (int i = 0; i < list.Count; i++) {
			result.Add (list [i].name);
		}
		return result;
	}

	/// <summary>
	/// Objects without an Image or sprite are skipped, so the result is not index-aligned with the
	/// input list.
	/// </summary>
	public static List<string> GetElementsImageNames (List<GameObject> list)
	{
		List<string> result = new List<string> ();
		for (int i = 0; i < list.Count; i++) {
			string imageName;
			Image image = list [i].GetComponent<Image> ();
			if (null != image && null != image.sprite) {
				imageName = image.sprite.name;
				result.Add (imageName);
			}
		}
		return result;
	}

	/// <summary>
	/// Randomize list values
	/// </summary>
	/// <param name="list">List.</param>
	public static void RandomizeList (List<GameObject> list)
	{
		
		// In-place Fisher–Yates shuffle. Lists of zero or one item come back unchanged.
		var count = list.Count;		

		// Shuffle the list from its end, swapping each item with a random earlier one.
		while (count > 1) { 

			// Decrement first so count becomes the last unshuffled slot. The int overload of
			// Random.Range excludes its max, hence count + 1 in the draw below.
			count--;

			// Random index in [0, count]
			int index = UnityEngine.Random.Range (0, count + 1);

			// Swap the items at index and count
			GameObject randomValue = list [index];

			list [index] = list [count];

			list [count] = randomValue;

		} // end while                                                                  
	} // RandomizeList
}
