/*
 * Fills one shop row with its ID, localized texts, price and an icon loaded from Resources. It
 * then shows either the purchased mark or the price, never both. SetIsPurchased can also be called
 * on its own later to update the row after a purchase.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using System;

public class ShopItemScript : MonoBehaviour
{
    public GameObject Background;
    public GameObject IconImage;
    public GameObject Name;
    public GameObject Description;
    public GameObject Price;
    public GameObject PurchasedMark;

    public Sprite SpriteNormal;
    public Sprite SpriteHighlited;

    public bool IsPurchased;
    public bool IsHighlited;

    public string ItemID = String.Empty;

    public void SetupShopItem(bool isPurchased, string itemID, string nameStr, string descriptionStr, string priceStr, string imageName)
    {
        ItemID = itemID;
        Price.GetComponent<Text>().text = priceStr;
        Name.GetComponent<Text>().text = nameStr;
        Description.GetComponent<Text>().text = descriptionStr;

        // Loads the icon from Resources/Images/IAPIcons/<imageName>. A missing asset gives null,
        // and the icon Image shows no sprite.
        Sprite spriteIcon = Resources.Load("Images/IAPIcons/" + imageName, typeof(Sprite)) as Sprite;
        IconImage.GetComponent<Image>().sprite = spriteIcon;

        if (isPurchased)
        {
            Debug.LogWarning("TIMETRAP : IAP has been added as checked: " + itemID);
        }
        
        SetIsPurchased(isPurchased);
    }

    public void SetIsPurchased(bool isPurchased)
    {
        if (isPurchased)
        {
            Debug.LogWarning("TIMETRP : IAP is marking as checked: " + ItemID);
        }
        IsPurchased = isPurchased;

        // The mark and the price are always toggled as opposites, so a purchased item hides its
        // price.
        PurchasedMark.SetActive(IsPurchased);
        Price.SetActive(!IsPurchased);
    }
}
