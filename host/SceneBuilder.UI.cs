using UnityEngine;
using UReact;

public static partial class SceneBuilder
{
	/// <summary>
	/// The UI root: the NGUI panel, the views' animation curves and the presenter, which builds the
	/// views of GameLauncher.xml under it when the scene is activated.
	/// </summary>
	static partial void BuildUI(Transform root)
	{
		GameObject ui = new GameObject("UI Root");
		ui.layer = LayerMask.NameToLayer("UI");
		ui.transform.parent = root;
		ui.AddComponent<UIPanel>();
		ui.AddComponent<UIAnimCurveManager>();
		ui.AddComponent<ViewPresenter>();
	}
}
