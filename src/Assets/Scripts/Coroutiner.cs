/*
 * Lets plain classes start Unity coroutines through a static instance that Awake sets and quitting
 * clears, so it is null before any Awake and after quit.
 */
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

    public Coroutine StartNonMonoCoroutine(IEnumerator routine)
    {
        return base.StartCoroutine(routine);
    }

    public void OnApplicationQuit()
    {
        instance = null;
    }
}
