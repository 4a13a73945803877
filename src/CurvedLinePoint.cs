/*
 * Marks points of a curved line in the editor: each draws a translucent sphere gizmo while
 * showGizmo is set, and while selected it makes its parent CurvedLineRenderer rerun LateUpdate so
 * the curve follows edits.
 */
using UnityEngine;

public class CurvedLinePoint : MonoBehaviour {
     [HideInInspector]
	 public bool showGizmo = true;
     [HideInInspector]
     public float gizmoSize = 0.1f;
     [HideInInspector]
     public Color gizmoColor = new Color(1, 0, 0, 0.5f);
 
     void OnDrawGizmos ()
     {
         if (showGizmo == true)
         {
             Gizmos.color = gizmoColor;
             Gizmos.DrawSphere(transform.position, gizmoSize);
         }
     }
 
     void OnDrawGizmosSelected ()
     {
         CurvedLineRenderer parent = transform.parent.GetComponent<CurvedLineRenderer>();
         if (parent != null)
         {
             parent.LateUpdate();//<Updates the parent renderer even if there is no movement
         }
     }
 }
