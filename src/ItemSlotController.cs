/*
 * Shows the assigned item's sprite on the child named Image, or clears it when no item is set. The
 * two buttons hand the item back through ToolCollectible, which then redraws the inventory.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSlotController : MonoBehaviour
{
    public ToolCollectible item;
    void Start()
    {
        UpdateInfo();
    }

    public void UpdateInfo() {
        Image image = transform.Find("Image").GetComponent<Image>();
        if (item){
            image.sprite = item.GetSprite;
        }
        else{
            image.sprite = null;
        }
    }

    public void ReturnItemToPlace() {
        if (item)
        {
            item.RemoveFromInventory();
        }
    }
    
    public void RemoveItem() {
        if (item)
        {
            item.RemoveFromInventoryAndDeactivate();
        }
    }
}
