/*
 * Single-instance overlay kept across scene loads and hidden as soon as it wakes; Show and Hide
 * switch its object on and off through Instance.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
    static LoadingScreen Instance;
    private void Awake()
    {
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
        DontDestroyOnLoad(this.gameObject);
        Hide();
    }

    public static void Show()
    {
        Instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        Instance.gameObject.SetActive(false);
    }
}
