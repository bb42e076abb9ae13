/*
 * Base for trigger volumes. It draws a red wire outline of a sphere or box collider and passes the
 * centre to the subclass's DrawIcon. IsInFilter tells whether an object's tag and name pass the
 * optional filters.
 */
using System.Linq;
using UnityEngine;

public abstract class BTrigger : MonoBehaviour
{
    public string[] tagsFilter;
    public string[] namesFilter;
    public bool tagFilterActive;
    public bool nameFilterActive;
    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Collider col=gameObject.GetComponent<Collider>();
        System.Type t=col.GetType();
        Vector3 position=this.transform.position;
        // Exact type checks, so other collider types draw no outline and the icon goes at the
        // transform position; the sphere radius scales by x only.
        if (t==typeof(SphereCollider))
        {

            SphereCollider colSphere=(SphereCollider) col;
            position+=colSphere.center;
            Gizmos.DrawWireSphere(position, colSphere.radius*transform.lossyScale.x);

        }else if (t==typeof(BoxCollider)){

            BoxCollider colBox=(BoxCollider) col;
            position=transform.TransformPoint(colBox.center);
            Gizmos.DrawWireCube( position,Vector3.Scale(colBox.size,transform.lossyScale));
        }
        DrawIcon(position);
    }

    bool IsStringInArray(string[] strArray,string key)
    {

        if (strArray.Contains(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// An inactive filter, or one with a null or empty list, passes; both must pass. For example,
    /// with the tag filter on and tagsFilter {"Player"}, tag "Enemy" fails whatever the name.
    /// </summary>
    public bool IsInFilter(string tag,string name){
        bool isInTagFilter=true;
        bool isInNameFilter=true;
        if (tagFilterActive){
            if (tagsFilter!=null && tagsFilter.Length!=0){
                isInTagFilter=IsStringInArray(tagsFilter,tag);
            }else{
                isInTagFilter=true;
            }
        }
        if (nameFilterActive)
        {
            if (namesFilter!=null && namesFilter.Length!=0){
                isInNameFilter=IsStringInArray(namesFilter,name);
            }else{
                isInNameFilter=true;
            }
        }
        return isInNameFilter && isInTagFilter;
    }

    public abstract void DrawIcon (Vector3 position);

    


}
