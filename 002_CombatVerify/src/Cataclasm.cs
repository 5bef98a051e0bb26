/*
 * Breaks a unit-square mesh into triangle fragments and animates them flying apart. CreateTris
 * builds a grid of randomly jittered vertices and splits each cell into two Fragments. Bomb gives
 * each fragment an outward velocity and a spin. While running, Update advances every fragment and
 * copies the static Fragment vertex, uv and index caches into the mesh, until life seconds have
 * passed. Test starts the sequence and must run before Update does anything.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class Cataclasm : MonoBehaviour 
{
	public int hSegmentNum;
	public int vSegmentNum;
	public float power;
	public float rotateVelocity;
	
	Mesh mMesh;
	float mTimePrev;
	float mTimeDelta;
	float mTimeSum;
	List<Fragment> mFragments = new List<Fragment>();
	
	public int gravity = 2;
	
	public float friction = 0.95f;
	
	public float rotateFriction = 0.99f;
	
	bool mStart = false;
	
	public float life = 2;
	
	public bool debugMode;

	public void CreateTris()
	{
		// The caches are static and shared by all fragments, so they are emptied before a new set
		// is built.
		Fragment.verticeCache.Clear();
		Fragment.uvCache.Clear();
		Fragment.indexCache.Clear();

		int hVertexNum = hSegmentNum +1;
		int vVertexNum = hSegmentNum +1;

		mFragments = new List<Fragment>();
		mFragments.Clear();

		// Cell width is 1 over the vertex count: hSegmentNum 3 gives 4 vertices per row and a
		// width of 0.25.
		float hSegmentWidth = 1 / (float)hVertexNum;
		float vSegmentWidth = 1 / (float)vVertexNum;

		Vector3[,] vertice = new Vector3[vVertexNum, hVertexNum];

		for(int y = 0; y < vVertexNum; y++)
		{
			for(int x = 0; x < hVertexNum; x++)
			{
				// Edge vertices are pinned to 0 and 1 so the square keeps its outline. Interior
				// ones are jittered inside their own cell: x = 1 with width 0.25 lands in [0.25,
				// 0.5).
				float hPos = x == 0 ? 0 : x == hVertexNum - 1 ? 1 : hSegmentWidth * (Random.value + x);
				float vPos = y == 0 ? 0 : y == vVertexNum - 1 ? 1 : vSegmentWidth * (Random.value + y);

				vertice[y,x] = new Vector3(vPos, hPos,0);
			}
		}

		for(int y = 0; y < vVertexNum - 1; y++)
		{
			for(int x = 0; x < hVertexNum - 1; x++)
			{

				// Each cell is cut along the diagonal from (y,x) to (y+1,x+1), giving two
				// triangles that share that edge.
				Fragment f1 = new Fragment(vertice[y,x], vertice[y,x+1], vertice[y+1,x+1]);
				Fragment f2 = new Fragment(vertice[y,x], vertice[y+1,x+1], vertice[y+1, x]);
				mFragments.Add(f1);
				mFragments.Add(f2);
			}
		}
	}
		
	void Bomb()
	{
		foreach(Fragment fragment in mFragments)
		{
			// The push points away from the square's centre and grows with distance from it. It is
			// scaled by power and a random factor in [0,1), and spin is random in [-0.5, 0.5)
			// times rotateVelocity.
			Vector3 vec = fragment.center - new Vector3(0.5f, 0.5f, 0);

			fragment.velocity = new Vector3( vec.x * power, vec.y * power) * Random.value;
			fragment.rotateVelocity = (Random.value - 0.5f) * rotateVelocity;
			fragment.friction = this.friction;
			fragment.rotateFriction = this.rotateFriction;
			fragment.gravity = this.gravity;
		}
	}

	public void CreateMesh()
	{
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		mMesh = new Mesh();
		meshFilter.mesh = mMesh;
		
		renderer.material = new Material(Shader.Find("Unlit/Transparent Colored"));
	}
	
	void UpLoad(Mesh mesh)
	{
		mesh.vertices = Fragment.verticeCache.ToArray();
		mesh.uv = Fragment.uvCache.ToArray();
		mesh.triangles = Fragment.indexCache.ToArray();
	}
	
	void Start()
	{
		CreateMesh();
	}
	
	void Update()
	{
		if(!mStart)
		{
			return;
		}
		// Real time is used, so the effect ignores Time.timeScale; mTimePrev must already be
		// seeded by Test.
		float time = Time.realtimeSinceStartup;
		mTimeDelta = time - mTimePrev;
		mTimePrev = time;
		
		mTimeSum += mTimeDelta;
		// Once the summed time passes life, the effect stops and resets its timers without a final
		// fragment update.
		if(mTimeSum > life)
		{
			mTimeSum = 0;
			mTimeDelta = 0;
			mStart = false;
		}
		else
		{
			foreach(Fragment fragment in mFragments)
			{
				fragment.Update(mTimeDelta);
			}
			
			UpLoad(mMesh);
		}
	}
	
	/// <summary>
	/// CreateTris must come before Bomb, because Bomb walks the new fragment list. The clock is
	/// seeded last so the first delta is small.
	/// </summary>
	void Test()
	{
		mStart = true;
		CreateTris();
		Bomb();
		mTimePrev = Time.realtimeSinceStartup;
	}
	
	void OnGUI()
	{
		if(debugMode == true)
		{
			if(GUI.Button(new Rect(Screen.width-50, Screen.height-50, 50, 50),  "Test"))
			{
				Test();
			}
		}		
	}
}
