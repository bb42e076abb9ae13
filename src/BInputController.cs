/*
 * Base class that gives input widgets a shared static registry, so any code can look a widget up
 * by instanceName through GetController. Subclasses must call Register and UnRegister themselves.
 * A later registration under the same name replaces the earlier one.
 */
using UnityEngine;
using System.Collections.Generic;

public class BInputController : MonoBehaviour
{

    public static Dictionary<string, BInputController> dictionary = new Dictionary<string, BInputController>();

    public static BInputController GetController(string id)
    {
        if (dictionary.ContainsKey(id))
        {
            return dictionary[id];
        }

        return null;
    }


    void AddToDictionary(string id, BInputController valore)
    {
        if (dictionary.ContainsKey(id))
        {
            dictionary[id] = valore;
        }
        else
        {
            dictionary.Add(id, valore);
        }
    }


    void RemoveFromDictionary(string id, BInputController valore)
    {
        // Removes the entry only while this instance still owns the name, so destroying a replaced
        // widget does not drop its replacement.
        if (dictionary.ContainsKey(id) && dictionary[id] == valore)
        {
			dictionary.Remove(id);
        }
    }



    public void Register()
    {
        AddToDictionary(instanceName, this);
    }

    public void UnRegister()
    {
        RemoveFromDictionary(instanceName, this);
    }


    public Camera camera2D;

    [HideInInspector]
    public bool isActive;

    public string instanceName = string.Empty;

    protected int currentFinger = -1;


}
