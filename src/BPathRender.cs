/*
 * Builds a flat ribbon mesh along a BSpline. Each sampled point becomes two vertices, half the
 * width to either side, and each pair of neighbouring samples is joined by two triangles. The
 * texture's v coordinate runs along the path. The mesh is rebuilt only from the editor or when
 * updateOnPathChange is set, and is written into the filter's shared mesh.
 */
using UnityEngine;

public class BPathRender : BPathRenderBase {

	 
		
		
		public float larghezza = 1.2f;

		

		
		
		// Use this for initialization
		void Start () {
		}
		
		
		
		public override Mesh GenerateMesh (bool fromEditor)
		{
			
			
			if (fromEditor || updateOnPathChange) {
				// The vertices are local to this object, so it is first moved to the spline's
				// position.
				transform.position = spline.transform.position;
			
				return GenerateSplineMesh (spline.GetPointsPath (pointDistance,  smoothValue , startPos , endPos), larghezza );
			}
			
			return null;
			
		}
		
		
		// Update is called once per frame
		void Update () {
		}
		 
	
		
		
		
		private  Mesh GenerateSplineMesh (SplinePointPath[] percorso, float larghezza  )
		{   
		
			Setup ();
			
			
			int pointLen  = percorso.Length;
			// n samples give 2n vertices, plus 2 for a closed spline, and six indices per segment.
			// Example: 10 samples give 20 vertices and 54 indices open, or 22 vertices and 60
			// indices closed.
			int numVertici = pointLen*(2);
			if (spline.closed) numVertici+=2;
			int totVerticiSectionQuad = (numVertici - 2);
			int trianglesSectionQuad = totVerticiSectionQuad * 3 ;
	    
			
			
			renderer.sharedMaterial.SetTextureScale ("_MainTex", new Vector2 (1f, pointLen));

	 
			Mesh mesh = meshFilter.sharedMesh;
			Vector2[] uvs = new Vector2[numVertici];
			int[] triangles = new int[trianglesSectionQuad];
			Vector3[] newVertices = new Vector3[numVertici]; 
			 
			int indicesIndex = 0;
			int baseVertIndex = 0;
			// v rises by pointDistance / n per sample while the material tiles n times along v.
			// With 10 samples 1 unit apart, v runs 0, 0.1 … 0.9, then 1.0 at the closing pair.
			float uvSize = 1f/ (pointLen) * pointDistance;
			float uvFromPoint = 0f;
	

			float larghezzaMezzi = larghezza / 2;
			

			for (int i = 0; i < pointLen; i++) {
				 
				

				Vector3 pos = percorso [i].position;
				Vector3 fw = percorso [i].direction;
				Vector3 up = percorso [i].up;
				Vector3 rightOffset = Vector3.Cross(fw , up).normalized * larghezzaMezzi;
				Vector3 leftOffset = -rightOffset;
				
				
				Vector3 v1 = pos + rightOffset;
				Vector3 v2 = pos + leftOffset;
				  
				
				 
				newVertices [baseVertIndex] = new Vector3 (v1.x, v1.y,v1.z);
				uvs [baseVertIndex] = new Vector2 (0f, uvFromPoint);
				baseVertIndex++;
				
				newVertices [baseVertIndex] = new Vector3 (v2.x, v2.y,v2.z);
				uvs [baseVertIndex] = new Vector2 (1f, uvFromPoint);
				baseVertIndex++;
				 
				 
				uvFromPoint +=uvSize;
				

			}
			
			// The closing pair copies the first two vertices but takes the final v. pointLen is
			// raised so the triangle loop also builds the closing segment.
			if(spline.closed){
				newVertices[baseVertIndex] = new Vector3(newVertices [0].x,newVertices [0].y , newVertices [0].z); 
				uvs [baseVertIndex] = new Vector2 (0f, uvFromPoint); baseVertIndex++;
			
				newVertices[baseVertIndex] = new Vector3(newVertices [1].x, newVertices [1].y, newVertices [1].z);
				uvs [baseVertIndex] = new Vector2 (1f, uvFromPoint); baseVertIndex++;
				
				pointLen++;
			}
			   
			
			
			
			int bottonSectionQuad = 0;
			for (int i = 1; i < pointLen; i++) { 
				bottonSectionQuad = (i - 1) * (2);
				int basev0 = bottonSectionQuad;
				int basev1 = bottonSectionQuad + 1;
				int basev2 = bottonSectionQuad + 2;
				int basev3 = bottonSectionQuad + 3; 
				 
				triangles [indicesIndex++] = basev0;
				triangles [indicesIndex++] = basev2;
				triangles [indicesIndex++] = basev1;
	
				
				triangles [indicesIndex++] = basev1;
				triangles [indicesIndex++] = basev2;
				triangles [indicesIndex++] = basev3;

				

			}
			
			
			
			
			 Mesh extrudedMesh = mesh != null ? mesh : new Mesh();
			extrudedMesh.Clear();
			extrudedMesh.vertices = newVertices;
			extrudedMesh.uv = uvs; 
			extrudedMesh.triangles = triangles;
			// The filter's mesh is reused, so a regeneration allocates no new Mesh.
			extrudedMesh.Optimize();
			extrudedMesh.RecalculateBounds();
			extrudedMesh.RecalculateNormals();
	   

			meshFilter.sharedMesh = extrudedMesh; 
		
			

			return extrudedMesh;
			 
		}

	
}
