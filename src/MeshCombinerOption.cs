/*
 * Stores one CombinerOption choice on a GameObject; the class has no behaviour of its own.
 */
using UnityEngine;

public class MeshCombinerOption : MonoBehaviour {

    public enum CombinerOption
    {
        combine,
        groupByName,
        groupByMaterialAndName,
        copy        
    }

    public CombinerOption option;
	
	
}
