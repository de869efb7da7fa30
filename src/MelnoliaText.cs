using UnityEngine;
using UnityEngine.UI;

namespace PrivoDex
{
	/// <summary>
	/// Runs in edit mode and appears under UI in the add-component menu; all behaviour is in
	/// MelnoliaTextBase.
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("UI/MelnoliaText", 11)]
	public class MelnoliaText : MelnoliaTextBase
	{
	}
}
