/*
 * Builds a rectangular tube along a BSpline. Each sample becomes the four corners of a
 * width-by-height cross-section in the sample's side and up frame, shifted by generationPathOffset
 * if one is set. Each pair of neighbouring sections is joined by four sides of two triangles each.
 * A closed spline repeats the first section at the end. The mesh is rebuilt only from the editor
 * or when updateOnPathChange is set, and the filter's shared mesh is refilled.
 */
using UnityEngine;
 
public class BPathRenderQuadTube : BPathRenderBase {
	 
		
		
		public float width = 0.1f;
		public float height = 0.1f;
		
		
		public Vector3 generationPathOffset = Vector3.zero;

		 
		
		
		// Use this for initialization
		void Start () {
		}
		
		
		
		public override Mesh GenerateMesh (bool fromEditor)
		{
			
			
			 
			if (fromEditor || updateOnPathChange) {
				transform.position = spline.transform.position;
				
				return GenerateSplineMesh (spline.GetPointsPath (pointDistance, smoothValue , startPos , endPos) );
			}
			
			return null;
			
		}
		
		
		// Update is called once per frame
		void Update () {
		}
		 
	
		
		
		
		private  Mesh GenerateSplineMesh (SplinePointPath[] percorso )
		{   
		
			Setup ();
			
			
			int pointLen  = percorso.Length;
			int numVertici = pointLen*(4);
			// For a closed spline the first four vertices are repeated at the end so the last
			// segment joins back to the start.
			if (spline.closed) numVertici+=4;
			// Eight triangles per segment between consecutive groups of four corners.
			int totVerticiSectionQuad = (numVertici/4 - 1)*8;
			// Example: 10 samples give 40 vertices and 9 segments of 8 triangles, or 216 indices.
			// A closed spline gives 44 vertices and 10 segments, or 240 indices.
			int trianglesSectionQuad = totVerticiSectionQuad * 3 ;
	   
			
			
			// The tiling is set only when a material is present, so a mesh can be built before any
			// material is assigned.
			if (renderer.sharedMaterial != null) renderer.sharedMaterial.SetTextureScale ("_MainTex", new Vector2 (1f, pointLen));

	 
			Mesh mesh = meshFilter.sharedMesh;
			Vector2[] uvs = new Vector2[numVertici];
			int[] triangles = new int[trianglesSectionQuad];
			Vector3[] newVertices = new Vector3[numVertici]; 
			 
			int indicesIndex = 0;
			int baseVertIndex = 0;
			float uvSize = 1f/ (pointLen) * pointDistance;
			float uvFromPoint = 0f;
	
		 
			float larghezzaMezzi = width / 2;
			float altezzaMezzi = height /2;
			 
		 

			for (int i = 0; i < pointLen; i++) {
				 
				

				Vector3 pos = percorso [i].position;
				Vector3 fw = percorso [i].direction;
				Vector3 up = percorso [i].up; 
				Vector3 rightOffset = Vector3.Cross(fw , up).normalized;
				Vector3 leftOffset = -rightOffset;
				
				
				// The offset is measured in the sample's own frame: x along leftOffset (minus fw ×
				// up), y along up and z along the path direction.
				pos += leftOffset * generationPathOffset.x + up * generationPathOffset.y + fw * generationPathOffset.z;
				
				 
				
				
				// Corners are written in the order tr, tl, br, bl, so within a section index 0 is
				// tr and index 3 is bl. The triangle loop depends on this order.
				Vector3 tr = pos + rightOffset * larghezzaMezzi + up * altezzaMezzi;
				Vector3 tl = pos + leftOffset * larghezzaMezzi+ up * altezzaMezzi;
				
				
				
				Vector3 br = pos + rightOffset * larghezzaMezzi- up * altezzaMezzi ;
				Vector3 bl = pos + leftOffset * larghezzaMezzi - up * altezzaMezzi ;
				
			  
			 
				newVertices [baseVertIndex] = new Vector3 (tr.x, tr.y,tr.z);
				// u is 0 on both corners on the rightOffset side and 1 on both on the leftOffset
				// side, and all four corners of a section share the same v.
				uvs [baseVertIndex] = new Vector2 (0.0f, uvFromPoint);
				baseVertIndex++;
			 
				newVertices [baseVertIndex] = new Vector3 (tl.x, tl.y,tl.z);
				uvs [baseVertIndex] = new Vector2 (1.0f, uvFromPoint);
				baseVertIndex++;
				 
				newVertices [baseVertIndex] = new Vector3 (br.x, br.y,br.z);
				uvs [baseVertIndex] = new Vector2 (0.0f, uvFromPoint);
				baseVertIndex++;
				 
		 
				newVertices [baseVertIndex] = new Vector3 (bl.x, bl.y,bl.z);
				uvs [baseVertIndex] = new Vector2 (1.0f, uvFromPoint);
				baseVertIndex++;
				

				 
				 
				uvFromPoint +=uvSize;
				

			}
			
			if(spline.closed){
				for (int k = 0; k < 4; k++) {
					// The copied corners keep their u but take the final v, so the last segment
					// maps onto its own stretch of texture.
					newVertices[baseVertIndex] = newVertices[k];
					uvs [baseVertIndex] = new Vector2 (uvs[k].x, uvFromPoint); baseVertIndex++;
				}
				
				pointLen++;
			}
		 

			int bottonSectionQuad = 0;
			for (int i = 1; i < pointLen; i++) { 
				bottonSectionQuad = (i - 1) * (4);
				
				// l1 to l4 are this section's tr, tl, br and bl, and t1 to t4 are the next
				// section's. The eight triangles join tr-tl, tl-bl, bl-br and br-tr across the two
				// sections, one quad per side.
				int l1 = bottonSectionQuad;
				
				int l2 = bottonSectionQuad + 1;
				int l3 = bottonSectionQuad + 2;
				int l4 = bottonSectionQuad + 3;
				
				int t1 = bottonSectionQuad + 4;
				int t2 = bottonSectionQuad + 5;
				int t3 = bottonSectionQuad + 6;
				int t4 = bottonSectionQuad + 7;
				
				
				//RIGHT
				triangles [indicesIndex++] = l1; 
				triangles [indicesIndex++] = t1;
				triangles [indicesIndex++] = l2;
				
				//DOWN
				triangles [indicesIndex++] = l2;
				triangles [indicesIndex++] = t1;
				triangles [indicesIndex++] = t2;
				
				
				//LEFT
				
				triangles [indicesIndex++] = l4;
				triangles [indicesIndex++] = l2;
				triangles [indicesIndex++] = t2;
				
				//TOP
				triangles [indicesIndex++] = l4;
				triangles [indicesIndex++] = t2;
				triangles [indicesIndex++] = t4;
				
				
				//BOTTOM
				triangles [indicesIndex++] = l4;
				triangles [indicesIndex++] = t4;
				triangles [indicesIndex++] = t3;
				
				triangles [indicesIndex++] = l4;
				triangles [indicesIndex++] = t3;
				triangles [indicesIndex++] = l3;
				
				//TOP
				 
				triangles [indicesIndex++] = l3;
				triangles [indicesIndex++] = t3;
				triangles [indicesIndex++] = t1;
				
				triangles [indicesIndex++] = l3;
				triangles [indicesIndex++] = t1;
				triangles [indicesIndex++] = l1;
				
				
				
				
				
				
			}
			
			
			Mesh extrudedMesh = mesh != null ? mesh : new Mesh();
			extrudedMesh.Clear();
			extrudedMesh.vertices = newVertices;
			extrudedMesh.uv = uvs; 
			extrudedMesh.triangles = triangles;
			extrudedMesh.Optimize();
			extrudedMesh.RecalculateBounds();
			extrudedMesh.RecalculateNormals();
	   
	 
			meshFilter.sharedMesh = extrudedMesh; 
			
			
			
			return extrudedMesh ;
			 
		}

}
