/*
 * Calls Initialize on every UIPage under this object at Awake, inactive pages included.
 */
using UnityEngine;

public class InitializeUIPages : MonoBehaviour
{
    void Awake()
    {
        UIPage[] pages = transform.GetComponentsInChildren<UIPage>(true);

        foreach(var page in pages)
        {
            page.Initialize();
        }
    }
}
