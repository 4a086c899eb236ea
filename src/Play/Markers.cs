using UnityEngine;

/// <summary>A tutorial step marker; Index reads them in z order.</summary>
public class TutP : MonoBehaviour
{
}

/// <summary>A practice checkpoint marker: passing it in practice drops a revive point.</summary>
public class _T : MonoBehaviour
{
}

/// <summary>On a dropped revive point: the checkpoint marker it was dropped at.</summary>
public class RevivePointManager : MonoBehaviour
{
	public _T T;
}
