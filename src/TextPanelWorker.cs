/*
 * Lays out a row of task items inside a UI panel, on one or two centred lines with delimiters
 * between them. Each item is either a text word or, in find-image mode, a contour sprite.
 * initTextPanelWorker has to run first: it measures the panel and a sample prefab, then sets the
 * line heights and the spacing values shared through AppController's GUIParams. TryAddWord creates
 * and measures an item, then either keeps it in _wordsList or destroys it when there is no room.
 * ArrangeWords rebuilds the line split from the stored widths and positions every item and
 * delimiter.
 */
using System.Collections.Generic;
using lannebex.domain;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class TextPanelWorker : MonoBehaviour
{
	/// <summary>
	/// Ignored means an item with that name is already in the list. NoFreeSpace means the new item
	/// was destroyed because it did not fit.
	/// </summary>
	public enum AddWordResult
	{
		Ignored = 0,
		WasAdded = 1,
		NoFreeSpace = -1,
	}
	
	/// <summary>
	/// x is the panel rect width and y is twice the negated local y position, so localPosition.y =
	/// -50 gives a height of 100. All vertical placement derives from y.
	/// </summary>
	private Vector2 _textPanelSize;

	private List<GameObject> _wordsList = new List<GameObject>();
	/// <summary>
	/// Holds 0 (empty), 1 or 2 rows, and the index where row two starts, or -1. Both are rebuilt by
	/// recalculateParams.
	/// </summary>
	private int _actualStringsCount = 0;
	private int _indexOfFirstWordOnSecondString = -1;
	/// <summary>
	/// Kept so that items added later take the same highlight state as the existing ones.
	/// </summary>
	private bool wordsIsHighlited;

	/// <summary>
	/// Row heights are fractions of the panel height. A height of 100 gives 50 for a single row,
	/// and 75 and 30 for two rows.
	/// </summary>
	private float _ySingleLine = 0;
	private float _yFirstLine = 0;
	private float _ySecondLine = 0;

	/// <summary>
	/// Delimiters are owned here and are destroyed and recreated on every ArrangeWords call.
	/// </summary>
	private List<GameObject> _delimitersList = new List<GameObject>();
	
	public UnityEngine.Object TextPrefab;
	public UnityEngine.Object DelimiterPrefab;

	public int WordsCount
	{
		get { return _wordsList.Count; }
	}

	private String levelFolderName = String.Empty;

	public void initTextPanelWorker()
	{
		Text textComponent = gameObject.GetComponent<Text>();
		if (null != textComponent)
		{
			textComponent.fontSize = AppController.Instance.GUIParams.TextParams.TaskPanelTextSize;
			textComponent.resizeTextForBestFit = true;
			textComponent.resizeTextMinSize = 10;
			textComponent.resizeTextMaxSize = 30;
			textComponent.horizontalOverflow = HorizontalWrapMode.Wrap;
			textComponent.verticalOverflow = VerticalWrapMode.Truncate;
		}
		
		// A throwaway item whose sample text is measured to derive spacing. It is never parented
		// and is destroyed at the end of the method.
		GameObject go = Instantiate(TextPrefab) as GameObject;
		TaskObjectScript tos = go.GetComponent<TaskObjectScript>();
		tos.TextScript.fontSize = AppController.Instance.GUIParams.TextParams.WordsTextSize;
		tos.TextScript.text = "WMW";

		_textPanelSize = new Vector2(GetComponent<RectTransform>().rect.width, -GetComponent<RectTransform>().localPosition.y * 2);
		if (GameLogicFind.Instance != null)
		{
			// In find-image mode the horizontal gap is half the panel height, so a height of 100
			// gives a gap of 50. Otherwise the gap is the sample text's width.
			if (GameLogicFind.Instance.isFindImage)
				AppController.Instance.GUIParams.TextMinHorizontalSpacing = _textPanelSize.y*5 / 10;
			else
				AppController.Instance.GUIParams.TextMinHorizontalSpacing = tos.TextScript.preferredWidth;
		}
		else
			AppController.Instance.GUIParams.TextMinHorizontalSpacing = tos.TextScript.preferredWidth;

		AppController.Instance.GUIParams.TextMinVerticalSpacing = tos.TextScript.preferredHeight / 2;

		_ySingleLine = _textPanelSize.y / 2;
		_yFirstLine = _textPanelSize.y * 0.75f;
		_ySecondLine = _textPanelSize.y * 0.3f;

		// The scene name becomes the sprite folder, and it is only set the first time.
		if (levelFolderName == string.Empty)
		{
			levelFolderName = SceneManager.GetActiveScene().name;
		}
		Destroy(go);
	}

	/// <summary>
	/// recalculateParams runs first so the row fields reflect the list after any removals. The
	/// duplicate check ignores picked state, so a picked item with the same name still causes
	/// Ignored.
	/// </summary>
	public AddWordResult TryAddWord(string itemName, string word, int count = 1)
	{
		recalculateParams();

		GameObject element = GetElementWithName(itemName, false);
		if (null != element)
		{
			return AddWordResult.Ignored;
		}

		GameObject go = Instantiate(TextPrefab) as GameObject;
		go.name = itemName;
		TaskObjectScript tos = go.GetComponent<TaskObjectScript>();
		if (GameLogicFind.Instance != null)
		{
			if (GameLogicFind.Instance.isFindImage)
			{
				// The resource path is Images/<scene>/<itemName>_contour. Resources.Load yields
				// null when no such sprite exists.
				String fileRelativePath = "Images/" + levelFolderName + "/" + itemName + "_contour";
				tos.ImageScript.sprite = Resources.Load<Sprite>(fileRelativePath);
                tos.SmallImageScript.sprite = Resources.Load<Sprite>(fileRelativePath);
			}
		}
		tos.Count = count;
		tos.BaseText = word;
		tos.UpdateText();
		
		if (GameLogicFind.Instance != null)
		{
			if (!GameLogicFind.Instance.isFindImage)
				tos.TextScript.fontSize = AppController.Instance.GUIParams.TextParams.WordsTextSize;
		}
		else
			tos.TextScript.fontSize = AppController.Instance.GUIParams.TextParams.WordsTextSize;
		
		tos.ItemName = itemName;

		tos.SetHighlighted(wordsIsHighlited);
		
		// The sizeDelta set here is the width that every later length sum reads. Image items are
		// squares of 70% of the panel height, so a height of 100 gives 70 by 70, and their text is
		// disabled.
		if (GameLogicFind.Instance != null)
		{
			if (!GameLogicFind.Instance.isFindImage)
				go.GetComponent<RectTransform>().sizeDelta = new Vector2(tos.TextScript.preferredWidth, tos.TextScript.preferredHeight);
			else
			{
				tos.TextScript.enabled = false;
				go.GetComponent<RectTransform>().sizeDelta = new Vector2(_textPanelSize.y*7/10, _textPanelSize.y*7/10);
			}
		}
		else
			go.GetComponent<RectTransform>().sizeDelta = new Vector2(tos.TextScript.preferredWidth, tos.TextScript.preferredHeight);
				

		// The first item is always accepted, with no width check, even if it is wider than the
		// panel.
		if (_wordsList.Count == 0)
		{
			go.transform.SetParent(gameObject.transform, false);
			_wordsList.Add(go);
			_actualStringsCount = 1;
		}
		else
		{
			var wordsLengthInList = 0f;
			var newWordLength = 0f;

			// The new item fits row one when the existing widths, plus one gap per existing item,
			// plus the new width are strictly less than the panel width. Example: panel 500,
			// widths 100 and 120, gap 40 gives 300. A 150 wide word totals 450 and fits; a 200
			// wide word totals exactly 500 and falls to the second-row logic.
			wordsLengthInList = GetWordsLengthInList();
			wordsLengthInList += _wordsList.Count*AppController.Instance.GUIParams.TextMinHorizontalSpacing;
			if (GameLogicFind.Instance != null)
			{
				if (!GameLogicFind.Instance.isFindImage)
					newWordLength = wordsLengthInList + tos.TextScript.preferredWidth;
				else
					newWordLength = wordsLengthInList + _textPanelSize.y*7/10;
			}
			else
				newWordLength = wordsLengthInList + tos.TextScript.preferredWidth;

			if (newWordLength < _textPanelSize.x)
			{
				go.transform.SetParent(gameObject.transform, false);
				_wordsList.Add(go);
				_actualStringsCount = 1;
			}
			else
			{
				if (GameLogicFind.Instance != null)
				{
					// A second row opens only when GUIParams.StringsCount is 2 and the mode is not
					// find-image. Overflowing image items are always rejected.
					if (AppController.Instance.GUIParams.StringsCount == 2 && !GameLogicFind.Instance.isFindImage)
					{
						// The first overflowing word opens row two without a width check, and its
						// list index is recorded.
						if (_indexOfFirstWordOnSecondString == -1)
						{
							go.transform.SetParent(gameObject.transform, false);

							_indexOfFirstWordOnSecondString = _wordsList.Count;
							_wordsList.Add(go);
							_actualStringsCount = 2;
						}
						else
						{
							var wordsLengthInSecondString = 0f;
							var newWordLengthSecond = 0f;

							// Row two is measured from its first index to the end of the list,
							// using the same gap rule and the full panel width as the limit.
							wordsLengthInSecondString = GetWordsLength(_indexOfFirstWordOnSecondString, _wordsList.Count);
							wordsLengthInSecondString += (_wordsList.Count - _indexOfFirstWordOnSecondString) * AppController.Instance.GUIParams.TextMinHorizontalSpacing;
							newWordLengthSecond = wordsLengthInSecondString + tos.TextScript.preferredWidth;

							if (newWordLengthSecond < _textPanelSize.x)
							{
								go.transform.SetParent(gameObject.transform, false);
								
								_wordsList.Add(go);
							}
							else
							{
								Destroy(go);
								return AddWordResult.NoFreeSpace;
							}
						}
					}
					else
					{
						Destroy(go);
						return AddWordResult.NoFreeSpace;
					}
				}
				else
				{
					// Same rule as above for scenes without GameLogicFind, where there is no
					// find-image exclusion.
					if (AppController.Instance.GUIParams.StringsCount == 2)
					{
						if (_indexOfFirstWordOnSecondString == -1)
						{
							go.transform.SetParent(gameObject.transform, false);

							_indexOfFirstWordOnSecondString = _wordsList.Count;
							_wordsList.Add(go);
							_actualStringsCount = 2;
						}
						else
						{
							var wordsLengthInSecondString = 0f;
							var newWordLengthSecond = 0f;

							wordsLengthInSecondString = GetWordsLength(_indexOfFirstWordOnSecondString, _wordsList.Count);
							wordsLengthInSecondString += (_wordsList.Count - _indexOfFirstWordOnSecondString) * AppController.Instance.GUIParams.TextMinHorizontalSpacing;
							newWordLengthSecond = wordsLengthInSecondString + tos.TextScript.preferredWidth;

							if (newWordLengthSecond < _textPanelSize.x)
							{
								go.transform.SetParent(gameObject.transform, false);
								
								_wordsList.Add(go);
							}
							else
							{
								Destroy(go);
								return AddWordResult.NoFreeSpace;
							}
						}
					}
					else
					{
						Destroy(go);
						return AddWordResult.NoFreeSpace;
					}
				}

			}

		}
		return AddWordResult.WasAdded;
	}
    /// <summary>
    /// Greedily re-splits the rows from the stored widths. Items stay on row one while accumulated
    /// width, plus a gap, plus the next width is below the panel width. The first item that fails
    /// starts row two, and every later item counts there too. Example: panel 300, gap 20, widths
    /// 100, 100, 100 give 220, then 340, so the split index is 2.
    /// </summary>
    private void recalculateParams()
	{
		if (_wordsList.Count == 0)
		{
			_actualStringsCount = 0;
			_indexOfFirstWordOnSecondString = -1;
			return;
		}

		float firstStringAccumLength = _wordsList[0].GetComponent<RectTransform>().sizeDelta.x;
		_actualStringsCount = 1;
		_indexOfFirstWordOnSecondString = -1;

		for (int i = 1; i < _wordsList.Count; i++)
		{
			var newLength = firstStringAccumLength +
			                (AppController.Instance.GUIParams.TextMinHorizontalSpacing +
			                 _wordsList[i].GetComponent<RectTransform>().sizeDelta.x);

			if (newLength < _textPanelSize.x)
			{
				firstStringAccumLength = newLength;
				_actualStringsCount = 1;
				_indexOfFirstWordOnSecondString = -1;
			}
			else
			{
				_actualStringsCount = 2;
				_indexOfFirstWordOnSecondString = i;
				break;
			}
		}

		// Find-image mode forces a single row, but it leaves any computed split index in place.
		if (GameLogicFind.Instance != null)
		{
			if (GameLogicFind.Instance.isFindImage)
				_actualStringsCount = 1;
		}
	}

	/// <summary>
	/// Does nothing without a prefab. Otherwise the delimiter is sized to its text's preferred size
	/// and placed at the given local position.
	/// </summary>
	private void AddDelimiter(Vector2 position)
    {
        if (null == DelimiterPrefab)
            return;
		
		GameObject go = Instantiate(DelimiterPrefab) as GameObject;
		go.transform.SetParent(gameObject.transform, false);
		
		RectTransform rt = go.GetComponent<RectTransform>();
		Text textComponent = go.GetComponent<Text>();
		rt.sizeDelta = new Vector2(textComponent.preferredWidth, textComponent.preferredHeight);
		rt.localPosition = position;

		_delimitersList.Add(go);
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, but the list is cleared at once, so the next
	/// arrange starts from an empty list.
	/// </summary>
	private void RemoveAllDelimiters()
	{
		foreach (GameObject g in _delimitersList)
		{
			Destroy(g);
		}
		_delimitersList.Clear();
	}

	/// <summary>
	/// Call after adding or removing items, since TryAddWord and removeComponent do not position
	/// anything.
	/// </summary>
	public void ArrangeWords()
	{
		recalculateParams();
		
		RemoveAllDelimiters();

		if (_actualStringsCount == 0)
		{
			return;
		}
		else
		{
			if (_actualStringsCount == 1)
			{

				// The row width is the sum of item widths plus a gap between each pair, and the
				// start x centres the row. Example: panel 500, widths 100 and 120, gap 40 give
				// 260, so x = 120. Find-image mode adds one gap before halving, shifting the row
				// right by half a gap.
				var firstStringLength = GetWordsLengthInList();
				firstStringLength += AppController.Instance.GUIParams.TextMinHorizontalSpacing * (_wordsList.Count - 1);
				
				var x = 0f;
				if (GameLogicFind.Instance != null)
				{
					if (GameLogicFind.Instance.isFindImage)
						x = (_textPanelSize.x - firstStringLength + AppController.Instance.GUIParams.TextMinHorizontalSpacing) / 2;
					else
						x = (_textPanelSize.x - firstStringLength) / 2;
				}
				else
					x = (_textPanelSize.x - firstStringLength) / 2;
				
				for (int i = 0; i < _wordsList.Count; i++)
				{
					GameObject go = _wordsList[i];
					RectTransform rt = go.GetComponent<RectTransform>();
                    
				    rt.localPosition = new Vector3(x, _ySingleLine, rt.localPosition.z);
				    if (GameLogicFind.Instance != null)
				    {
				        // A delimiter follows every item except the last and sits in the middle of
				        // the gap. Continuing the example, the first word is at 120, the delimiter
				        // at 240 and the next word at 260.
				        if(i < _wordsList.Count - 1 && !GameLogicFind.Instance.isFindImage)
				            AddDelimiter(new Vector2(x + rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing/2, _ySingleLine));
				    }
				    else
				        if (i < _wordsList.Count - 1)
				            AddDelimiter(new Vector2(x + rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing/2, _ySingleLine));

					x += rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing;
				}
			} 
			else 
				if (_actualStringsCount == 2)
			{
				// Row one holds the items before the split index, with one gap fewer than its item
				// count.
				var firstStringLength = GetWordsLength(0, _indexOfFirstWordOnSecondString);
				firstStringLength += AppController.Instance.GUIParams.TextMinHorizontalSpacing *
				                     (_indexOfFirstWordOnSecondString - 1);
				var x = (_textPanelSize.x - firstStringLength) / 2;
				for (int i = 0; i < _indexOfFirstWordOnSecondString; i++)
				{
					GameObject go = _wordsList[i];
					RectTransform rt = go.GetComponent<RectTransform>();
					rt.localPosition = new Vector3(x, _yFirstLine, rt.localPosition.z);
					if (i < _indexOfFirstWordOnSecondString - 1)
					{
						AddDelimiter(new Vector2(x + rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing/2, _yFirstLine));
					}

					x += rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing;
				}

				var wordsOnSecondString = _wordsList.Count - _indexOfFirstWordOnSecondString;
				var secondStringLength = 0f;
				// Drops items from the end of row two until the row is narrower than the panel, and
				// measures what is left. At least one item is always kept, even if it is too wide.
				do
				{
					secondStringLength = GetWordsLength(_indexOfFirstWordOnSecondString,
						wordsOnSecondString + _indexOfFirstWordOnSecondString);
					secondStringLength += AppController.Instance.GUIParams.TextMinHorizontalSpacing * (wordsOnSecondString - 1);
					if (secondStringLength < _textPanelSize.x)
					{
						break;
					}

					if (wordsOnSecondString > 1)
						wordsOnSecondString -= 1;
					else
						break;
				} while (true);
				
				// Centres whatever remained after trimming, using the width measured on the last
				// loop pass.
				x = (_textPanelSize.x - secondStringLength) / 2;
				for (int i = _indexOfFirstWordOnSecondString; i < _indexOfFirstWordOnSecondString + wordsOnSecondString; i++)
				{
					GameObject go = _wordsList[i];
					RectTransform rt = go.GetComponent<RectTransform>();
					rt.localPosition = new Vector3(x, _ySecondLine, rt.localPosition.z);
					if (i < _indexOfFirstWordOnSecondString + wordsOnSecondString - 1)
					{
						AddDelimiter(new Vector2(x + rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing/2, _ySecondLine));
					}

					x += rt.sizeDelta.x + AppController.Instance.GUIParams.TextMinHorizontalSpacing;
				}

				// Items trimmed from row two stay in the list. They are moved to y = -panel
				// height, below the panel, and continue from the last x.
				for (int i = _indexOfFirstWordOnSecondString + wordsOnSecondString; i < _wordsList.Count; i++)
				{
					GameObject go = _wordsList[i];
					RectTransform rt = go.GetComponent<RectTransform>();
					rt.localPosition = new Vector3(x, -_textPanelSize.y, rt.localPosition.z);
				}
			}
		}

	}

	/// <summary>
	/// Removes the item from the list and destroys it. The layout only updates on the next
	/// ArrangeWords or TryAddWord call.
	/// </summary>
	public void removeComponent(GameObject component)
	{
		_wordsList.Remove(component);
		Destroy(component);
	}

	/// <summary>
	/// Returns the first item whose ItemName matches, or null. With ignorePickedItems set, picked
	/// items are skipped, so the first unpicked match is returned.
	/// </summary>
	public GameObject GetElementWithName(string itemName, bool ignorePickedItems)
	{
		for (int i = 0; i < _wordsList.Count; i++)
		{
			GameObject go = _wordsList[i];
			TaskObjectScript tos = go.GetComponent<TaskObjectScript>();
			if (tos.ItemName.Equals(itemName))
			{
				if (ignorePickedItems && tos.IsPicked)
				{
					continue;
				}
				return go;
			}
		}
		return null;
	}

    /// <summary>
    /// Matches the text currently shown by the item's Text component, not its ItemName.
    /// </summary>
    public GameObject GetElementWithText(string itemText, bool ignorePickedItems)
	{
	    for (int i = 0; i < _wordsList.Count; i++)
	    {
	        GameObject go = _wordsList[i];
	        TaskObjectScript tos = go.GetComponent<TaskObjectScript>();
	        if (tos.TextScript.text.Equals(itemText))
	        {
	            if (ignorePickedItems && tos.IsPicked)
	            {
	                continue;
	            }
	            return go;
	        }
	    }
	    return null;
	}

	private float GetWordsLengthInList()
	{
		return GetWordsLength(0, _wordsList.Count);
	}

	/// <summary>
	/// Sums sizeDelta.x over the half-open range [index1, index2). An empty range returns 0.
	/// </summary>
	private float GetWordsLength(int index1, int index2)
	{
		var sum = 0f;
		for (int i = index1; i < index2; i++)
		{
			GameObject go = _wordsList[i];
			sum += go.GetComponent<RectTransform>().sizeDelta.x;
		}

		return sum;
	}
	
	/// <summary>
	/// The flag is stored so that TryAddWord applies the same state to items added later.
	/// </summary>
	public void HighlighteWords(bool isHighlighted)
	{
		wordsIsHighlited = isHighlighted;
		for (int i = 0; i < _wordsList.Count; i++)
		{
			GameObject go = _wordsList[i];
			TaskObjectScript tos = go.GetComponent<TaskObjectScript>();
			tos.SetHighlighted(wordsIsHighlited);
		}
	}

	/// <summary>
	/// Drives the panel's own Text component, whose best-fit and wrapping were set in
	/// initTextPanelWorker.
	/// </summary>
	public void DisplayText(bool enable, string text)
	{
		gameObject.GetComponent<Text>().enabled = enable;
		gameObject.GetComponent<Text>().text = text;
	}
	
}
