/*
 * Deactivates every GameObject in gos when this component awakes.
 */
using UnityEngine;

namespace bounce
{
public class ObjectsDisabler : MonoBehaviour
{
    public GameObject[] gos;
    void Awake()
    {
        foreach (GameObject go in gos)
        {
            go.SetActive(false);
        }			
    }
}
}
