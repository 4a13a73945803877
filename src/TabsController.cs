using System;
using UnityEngine;

/// <summary>
/// Shows one tab page at a time.
/// </summary>
public class TabsController : MonoBehaviour
{
    public GameObject[] Tabs;
    [NonSerialized]
    public int ActiveTab;

    public void SetActiveTab(int tab)
    {
        ActiveTab = tab;
        for (int i = 0; i < Tabs.Length; i++)
        {
            Tabs[i].SetActive(i == tab);
        }
    }
}
