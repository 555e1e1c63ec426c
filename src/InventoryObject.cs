/*
 * Holds an inventory entry's id, name and its scene actions.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class InventoryObject {
    public int idInventory;
    public string name;
    public SceneObjectActions actions;
} 
