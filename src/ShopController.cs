using UnityEngine;

/// <summary>
/// The shop, opened over another scene; it starts on the tab that SceneSwitch.Shop stored.
/// </summary>
public class ShopController : MonoBehaviour
{
    public static ShopController i;
    public static int tab;
    public ShopAnimation anim;

    private void Awake()
    {
        i = this;
    }

    private void Start()
    {
        anim.TabsController.SetActiveTab(tab);
    }
}
