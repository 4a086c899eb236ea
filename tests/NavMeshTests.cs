using System.Collections.Generic;
using UnityEngine;
using NavMesh.NavMesh;
using Xunit;

public class NavMeshTests
{
	// An L of 2x2 cells: x 0..10 along z 0..2, then x 8..10 up to z 10; inner corner (8, 2).
	// Plus one lone triangle at x 20 that no edge joins.
	static DynamicNavMeshAgent MakeAgent()
	{
		Engine.Clear();
		NavMeshData data = ScriptableObject.CreateInstance<NavMeshData>();
		for (int i = 0; i < 9; i++)
		{
			float x = i < 5 ? 2 * i : 8, z = i < 5 ? 0 : 2 * (i - 4);
			data.triangles.Add(new Triangle(new Vector2(x, z), new Vector2(x + 2, z), new Vector2(x + 2, z + 2)));
			data.triangles.Add(new Triangle(new Vector2(x, z), new Vector2(x + 2, z + 2), new Vector2(x, z + 2)));
		}
		data.triangles.Add(new Triangle(new Vector2(20, 0), new Vector2(22, 0), new Vector2(20, 2)));
		GameObject go = new GameObject("agent");
		go.transform.position = new Vector3(1, 0, 1);
		DynamicNavMeshAgent agent = go.AddComponent<DynamicNavMeshAgent>();
		agent.speed = 5;
		agent.navMeshData = data;
		Engine.Frame();
		return agent;
	}

	static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
	}

	[Fact]
	public void Agent_WalksAroundTheCornerOfAnLMesh()
	{
		DynamicNavMeshAgent agent = MakeAgent();
		Vector3 dest = new Vector3(9, 0, 9);

		List<Vector3> path = agent.Seek(agent.transform.position, dest);
		Assert.Equal(3, path.Count);
		Near(new Vector3(1, 0, 1), path[0]);
		Near(new Vector3(8, 0, 2), path[1]);
		Near(dest, path[2]);

		bool arrived = false;
		for (int f = 0; f < 600 && !arrived; f++)
		{
			agent.SetDestination(dest);
			Engine.Frame();
			Assert.False(agent.PointIsOut(dest));
			arrived = (agent.transform.position - dest).magnitude < 0.5f;
		}
		Assert.True(arrived);
		Assert.False(agent.IsOut);
		// Left with its path set, it stays at the destination.
		for (int f = 0; f < 60; f++)
		{
			Engine.Frame();
			Assert.True((agent.transform.position - dest).magnitude < 0.5f);
		}

		agent.Stop();
		Vector3 stopped = agent.transform.position;
		for (int f = 0; f < 30; f++) Engine.Frame();
		Near(stopped, agent.transform.position);
	}

	[Fact]
	public void Agent_RefusesDestinationOffTheMeshOrWithoutRoute()
	{
		DynamicNavMeshAgent agent = MakeAgent();
		for (int f = 0; f < 10; f++) Engine.Frame();
		agent.SetDestination(new Vector3(9, 0, 1));
		Assert.False(agent.IsOut);

		// Off the mesh, in the L's empty corner: refused at once, and the agent stands still.
		for (int f = 0; f < 10; f++) Engine.Frame();
		Vector3 off = new Vector3(4, 0, 6);
		Assert.True(agent.PointIsOut(off));
		agent.SetDestination(off);
		Assert.True(agent.IsOut);
		Vector3 pos = agent.transform.position;
		for (int f = 0; f < 30; f++) Engine.Frame();
		Near(pos, agent.transform.position);

		// On the lone triangle: on a mesh triangle, but no route joins it.
		Vector3 island = new Vector3(20.5f, 0, 0.5f);
		Assert.True(agent.PointIsOut(island));
		agent.SetDestination(new Vector3(9, 0, 1));
		for (int f = 0; f < 10; f++) Engine.Frame();
		agent.SetDestination(island);
		Assert.True(agent.IsOut);

		// With no mesh yet every point is out.
		Assert.True(new GameObject("bare").AddComponent<DynamicNavMeshAgent>().PointIsOut(island));
	}

	[Fact]
	public void Agent_SlowTurnOverNorthSnapsAndStopsAtItsStoppingDistance()
	{
		// Facing 355 degrees, the destination lies at about 4 degrees: a small turn, so it snaps
		// and walks at once.
		DynamicNavMeshAgent agent = MakeAgent();
		agent.IsSlowRotation = true;
		agent.stoppingDistance = 2;
		agent.transform.position = new Vector3(9, 0, 1.5f);
		agent.transform.eulerAngles = new Vector3(0, 355, 0);
		for (int f = 0; f < 10; f++) Engine.Frame();
		Vector3 dest = new Vector3(9.5f, 0, 9);
		agent.SetDestination(dest);
		for (int f = 0; f < 10; f++) Engine.Frame();
		Assert.True(agent.transform.position.z > 2f);
		for (int f = 0; f < 300; f++) Engine.Frame();
		Assert.InRange((agent.transform.position - dest).magnitude, 1.5f, 2f);
	}

	static NavEditArea Outline(params float[] xz)
	{
		NavEditArea area = new NavEditArea();
		for (int i = 0; i < xz.Length; i += 2)
		{
			GameObject p = new GameObject("p" + i / 2);
			p.transform.position = new Vector3(xz[i], 0, xz[i + 1]);
			area.Add(p);
		}
		return area;
	}

	[Fact]
	public void NavEditArea_CheckLineCross_SquareIsSimpleBowTieCrosses()
	{
		Engine.Clear();
		Assert.True(Outline(0, 0, 2, 0, 2, 2, 0, 2).CheckLineCross());
		Assert.False(Outline(0, 0, 2, 2, 2, 0, 0, 2).CheckLineCross());
	}

	[Fact]
	public void UIViewport_FollowsItsCorners()
	{
		// The comment's example: corners at (200,600) and (600,200) on 800x800 give the rect
		// (0.25, 0.25, 0.5, 0.5) and, with fullSize 1, orthographicSize 0.5.
		Engine.Clear();
		Screen.width = Screen.height = 800;
		GameObject src = new GameObject("source");
		src.transform.position = new Vector3(0, 0, -10);
		Camera cam = src.AddComponent<Camera>();
		cam.orthographic = true;
		GameObject tl = new GameObject("tl"), br = new GameObject("br");
		tl.transform.position = new Vector3(-2.5f, 2.5f, 0);
		br.transform.position = new Vector3(2.5f, -2.5f, 0);
		UIViewport vp = new GameObject("viewport").AddComponent<UIViewport>();
		vp.sourceCamera = cam;
		vp.topLeft = tl.transform;
		vp.bottomRight = br.transform;
		Engine.Frame();

		Rect r = vp.GetComponent<Camera>().rect;
		float[] got = { r.x, r.y, r.width, r.height, vp.GetComponent<Camera>().orthographicSize };
		float[] want = { 0.25f, 0.25f, 0.5f, 0.5f, 0.5f };
		for (int i = 0; i < 5; i++) Assert.Equal(want[i], got[i], 3);
	}
}
