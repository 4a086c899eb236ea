using System.Xml.Linq;
using UnityEngine;

namespace UReact
{
	/// <summary>
	/// Creates the view tree from the layouts in Resources/Views (GameLauncher.xml at the root) under the
	/// UI panel root, and once the views have started pushes their bindings and runs all their change
	/// handlers, so each view shows its first values and each screen hears whether it is shown.
	///
	/// Layout rules: an element is a view class by name. A class with its own layout gets that
	/// file's children as its children, with itself as their layout root (ComponentParentView), and
	/// the attributes of the file's root element. Id="X" names the object and fills the layout root's
	/// field X. An attribute naming an action field binds it to the layout root's method of that name
	/// (on a file's root element, to the view's own method); a value with "{...}" is a binding; any
	/// other attribute is converted and set.
	/// </summary>
	public class ViewPresenter : MonoBehaviour
	{
		public static ViewPresenter Instance;

		/// <summary>Seconds left during which a click is ignored; each click taken sets it.</summary>
		public static float clickdelay;

		public string MainView = "GameLauncher";
		public GameObject UIPanelRoot;
		public ViewData ViewData;
		public View RootView;

		private bool _hasStarted;

		void Awake()
		{
			Instance = this;
			clickdelay = 0f;
			if (!UIPanelRoot)
				UIPanelRoot = gameObject;
			ViewData = new ViewData();
			RootView = CreateView(new XElement(MainView), null, null);
		}

		void Update()
		{
			if (clickdelay > 0f)
				clickdelay -= Time.unscaledDeltaTime;
		}

		/// <summary>
		/// The first LateUpdate comes after every view's Start. Bindings are pushed parents first, so
		/// a source's value reaches its label before the label's own value is pushed back; handlers run
		/// children first, so a screen's OnViewEnabled has the last word on its children.
		/// </summary>
		void LateUpdate()
		{
			if (_hasStarted)
				return;
			_hasStarted = true;
			RootView.PropagateBindings();
			RootView.ForEachChild<View>(x => x.PropagateBindings(), true, null, SearchAlgorithm.BreadthFirst);
			RootView.ForEachChild<View>(x => x.QueueAllChangeHandlers(), true, null, SearchAlgorithm.ReverseBreadthFirst);
			RootView.QueueAllChangeHandlers();
		}

		View CreateView(XElement element, View parent, View layoutRoot)
		{
			ViewTypeData typeData = ViewData.GetViewTypeData(element.Name.LocalName);
			if (typeData == null)
			{
				Debug.LogError(string.Format("[UReact] Unknown view \"{0}\".", element.Name.LocalName));
				return null;
			}
			GameObject go = new GameObject(typeData.ViewTypeName);
			go.transform.parent = parent ? parent.transform : UIPanelRoot.transform;
			View view = (View)go.AddComponent(typeData.ViewType);
			view.ViewTypeData = typeData;
			view.InitializeBeforeCreate();
			view.SetDefaultValues();
			foreach (System.Type type in typeData.AddComponents)
				if (!go.GetComponent(type))
					go.AddComponent(type);
			foreach (string actionField in typeData.ActionFields)
				typeData.ViewType.GetField(actionField).SetValue(view, new ViewAction(actionField));
			foreach (System.Reflection.FieldInfo field in typeData.ViewFields)
			{
				ViewFieldBase viewField = (ViewFieldBase)System.Activator.CreateInstance(field.FieldType);
				viewField.ParentView = view;
				viewField.ViewFieldPath = field.Name;
				field.SetValue(view, viewField);
			}
			view.ParentView = parent;
			view.ParentGo = go.transform.parent.gameObject;
			view.ComponentParentView = layoutRoot;
			view.ComponentParentGo = layoutRoot ? layoutRoot.gameObject : null;

			XElement layout = LoadLayout(typeData.ViewTypeName);
			view.IsLayoutRoot = layout != null;
			if (layout != null)
			{
				view.ViewXmlName = typeData.ViewTypeName;
				SetAttributes(view, layout, view);
			}
			SetAttributes(view, element, layoutRoot);
			if (layout != null)
				foreach (XElement child in layout.Elements())
					CreateView(child, view, view);
			foreach (XElement child in element.Elements())
				CreateView(child, view, layoutRoot);
			if (view is ViewSwitcher)
				((ViewSwitcher)view).ShowFirstView();
			return view;
		}

		void SetAttributes(View view, XElement element, View handlerView)
		{
			ViewTypeData typeData = view.ViewTypeData;
			foreach (XAttribute attribute in element.Attributes())
			{
				string name = attribute.Name.LocalName;
				string value = attribute.Value;
				if (typeData.ActionFields.Contains(name))
				{
					view.AddViewActionEntry(name, value, handlerView);
					if (typeData.ViewActionFields.Contains(name))
						UIEventListener.Get(view.gameObject);
					continue;
				}
				if (typeData.NotSetFromXmlFields.Contains(name))
				{
					Debug.LogError(string.Format("[UReact] {0}: View field \"{1}\" cannot be set from a layout.", typeData.ViewTypeName, name));
					continue;
				}
				if (ViewFieldBinding.BindingRegex.IsMatch(value))
				{
					view.AddBinding(name, value);
					continue;
				}
				view.SetValue(name, value);
				view.AddIsSetField(name);
				if (name == "Id")
				{
					view.name = value;
					System.Reflection.FieldInfo field = handlerView ? handlerView.GetType().GetField(value) : null;
					if (field != null && field.FieldType.IsInstanceOfType(view))
						field.SetValue(handlerView, view);
				}
			}
		}

		static XElement LoadLayout(string viewTypeName)
		{
			TextAsset asset = Resources.Load<TextAsset>("Views/" + viewTypeName);
			if (asset == null || string.IsNullOrEmpty(asset.text))
				return null;
			return XDocument.Parse(asset.text).Root;
		}
	}
}
