/*
 * Keeps the first object with this script alive across scene loads; every later one destroys
 * itself in Awake.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour {

    public static bool singletonExists = false;
    void Awake() { 
        if( singletonExists ) {
            DestroyImmediate( gameObject );
        } else {
            singletonExists = true;
            DontDestroyOnLoad( gameObject );
        }   
    }
}
