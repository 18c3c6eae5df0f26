using System.Collections;
using UnityEngine;
using Noesis;

public class Coroutiner : MonoBehaviour
{
    public static Coroutiner instance = null;

    void Awake()
    {
        instance = this;
    }

    public Coroutine StartNonMonoCoroutine(IEnumerator firstIterationResult)
    {
        return base.StartCoroutine(firstIterationResult);
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }
}
