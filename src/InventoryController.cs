/*
 * Keeps up to four picked-up tools and mirrors them into the slot children of the object found by
 * the name InventoryPanel. Start publishes the static instance that ToolCollectible calls, and
 * every Add or Remove redraws all slots from the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryController : MonoBehaviour
{
    public List<ToolCollectible> itemControllers = new List<ToolCollectible>();

    public static InventoryController instance;

    public GameObject InventoryPanel;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        updatePanelSlots();
    }

    private void updatePanelSlots() {
        int itemNumber = 0;
        InventoryPanel = GameObject.Find("InventoryPanel");
        foreach (Transform slot in InventoryPanel.transform){
            ItemSlotController itemSlotController = slot.GetComponent<ItemSlotController>();
            if (itemSlotController){
                if (itemNumber < itemControllers.Count){
                    itemSlotController.item = itemControllers[itemNumber];
                    itemSlotController.UpdateInfo();
                }
                else{
                    itemSlotController.item = null;
                    itemSlotController.UpdateInfo();
                }
            }
            // The counter advances for every child, including children without a slot component,
            // so such a child uses up an item index.
            ++itemNumber;
        }
    }
    
    public void Add(ToolCollectible item) {
        // When four items are already held, the new item is not stored, but the panel is still
        // redrawn.
        if (itemControllers.Count < 4)
        {
            itemControllers.Add(item);
        }
        updatePanelSlots();
    }

    public void Remove(ToolCollectible item) {
        if (itemControllers.Count > 0)
        {
            itemControllers.Remove(item);
        }
        updatePanelSlots();
    }

}
