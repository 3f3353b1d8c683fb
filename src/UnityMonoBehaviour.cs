/*
 * Publishes the last awakened instance through a static field.
 */
using UnityEngine;

public class UnityMonoBehaviour: MonoBehaviour
{
    public static UnityMonoBehaviour instance;
    void Awake()
    {
        instance = this;
    }   

    
}
