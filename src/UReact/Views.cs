using UnityEngine;

namespace UReact
{
	/// <summary>A text, drawn by its UILabel; a button when its Click is bound.</summary>
	[AddComponent(typeof(UILabel))]
	public class Label : View
	{
		public ViewAction Click;
		[ChangeHandler("UpdateBehavior")]
		public string Text;

		public override void UpdateBehavior()
		{
			base.UpdateBehavior();
			((UILabel)_uiWidget).text = Text;
		}
	}

	/// <summary>A sprite, named by Src, drawn by its UISprite; a button when its Click is bound.</summary>
	[AddComponent(typeof(UISprite))]
	public class Image : View
	{
		public ViewAction Click;
		[ChangeHandler("UpdateBehavior")]
		public string Src;

		public override void UpdateBehavior()
		{
			base.UpdateBehavior();
			((UISprite)_uiWidget).spriteName = Src;
		}
	}

	/// <summary>A view that only holds other views.</summary>
	public class Group : View
	{
	}

	/// <summary>A view holding scene objects (the cube models).</summary>
	public class Empty : View
	{
	}

	/// <summary>An item of a list of like views.</summary>
	public class ListItem : View
	{
	}
}
