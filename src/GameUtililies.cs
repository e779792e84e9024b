/*
 * Static helpers: one destroys an object's children except any named "PetDefault", and the other
 * drops three characters from a key string.
 */
using UnityEngine;

public class GameUtililies : MonoBehaviour
{
    public static void ClearChildOfGameObject(GameObject gameobj)
    {
        if (gameobj == null)
            return;

        if (gameobj.transform.childCount == 0)
        {
            return;
        }
        foreach (Transform _transform in gameobj.transform)
        {

            if (_transform.name.Equals("PetDefault")) continue;   
            Destroy(_transform.gameObject);
        }              
    }

    public static string ProcessSecretKey(string seckey)
    {
        // Removes the characters at original indexes 2, 5 and 7, so "abcdefghij" becomes
        // "abdegij"; strings shorter than 8 characters throw.
        return seckey.Remove(2, 1).Remove(4, 1).Remove(5, 1);
    }

}
