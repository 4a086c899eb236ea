/*
 * Declares binding, size-unit, event-trigger and search-order enums plus a parameterless, void
 * change-handler delegate.
 */
namespace UReact
{
	public enum BindingType { SingleBinding, MultiBindingTransform, MultiBindingFormatString }

	public delegate void ChangeHandlerDelegate();
	public enum ElementSizeUnit { Pixels, Percents, Elements, Scale, ScaleBasedHeight }
	public enum EventTriggerType { Click, DoubleClick, Hover, Press, Select, Scroll,
		Drag, Drop, DragStart, DragOver, DragOut, Key, Touch
	}
	public enum SearchAlgorithm { 
		Default,
		/// <summary>
		/// DepthFirst shares 0 with Default; the rest follow as 1, 2, 3.
		/// </summary>
		DepthFirst = 0, BreadthFirst, ReverseDepthFirst, ReverseBreadthFirst
	}
}
