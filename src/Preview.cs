/*
 * Shows the cube named by PreviewCubeId, spinning one degree per frame. Each enable replaces the
 * previous instance, scales it by the same formula as Newcube, hides its first child and sets
 * _MaskPower to zero on its shared material; disabling the view destroys it.
 */
using UnityEngine;
using UReact;

public class Preview : View
{
	public ViewAction Click;
	public Empty CubeParent;
	public GameObject Cube;

	public float CubeScale = 1;
	
	public override void Initialize ()
	{
		base.Initialize ();
	}

	public override void OnViewEnabled ()
	{

		// With an empty id, the existing Cube, if any, is kept.
		if (!string.IsNullOrEmpty (GameContext.Instance.PreviewCubeId)) {
			if (Cube) {
				DestroyImmediate (Cube);
			}
			GameObject res = Resources.Load ("Cube/" + GameContext.Instance.PreviewCubeId) as GameObject;
			Cube = Instantiate (res) as GameObject;
			Cube.SetParent (CubeParent.gameObject);
		}
		
		CubeScale = Screen.width / 480f;
		CubeScale = Mathf.Sqrt (CubeScale * 1.2f);
		
		if (Cube) {
			Cube.transform.localScale = CubeScale * Vector3.one;
		}
		
		if (Cube) {
			Cube.transform.GetChild (0).gameObject.Hide ();
		}
		if (Cube) {
			Cube.renderer.sharedMaterial.SetFloat ("_MaskPower", 0);
		}
		
		AndroidJavaManager.CloseFeatureView ();
	}

	public override void OnViewDisabled ()
	{
		if (Cube) {
			DestroyImmediate (Cube);
		}
	}

	void Update ()
	{
		if (Cube) {
			Cube.transform.Rotate (new Vector3 (0, 1, 0));
		}
	}

	public void Back ()
	{
		ViewSwitcher.GetSwitcher ("VSwitcher").SwitchToPrev ();
	}
}
