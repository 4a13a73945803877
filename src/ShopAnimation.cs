using UnityEngine;

/// <summary>
/// The shop's animated panel, holding its tabs.
/// </summary>
public class ShopAnimation : MonoBehaviour
{
    public TabsController TabsController;
}
