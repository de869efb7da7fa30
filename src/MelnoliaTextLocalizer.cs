using UnityEngine;
using MelnoliaLocalization;

namespace PrivoDex
{
	/// <summary>
	/// Utility component that handles localization of text objects.
	/// </summary>
	[ExecuteInEditMode]
	public class MelnoliaTextLocalizer : MonoBehaviour
	{
		[SerializeField][Multiline] private string m_TemplateText;

		private void OnEnable()
		{
			// Runs in edit mode too, so the text updates on enable and whenever an inspector value
			// changes.
			UpdateTarget();
		}

		private void OnValidate()
		{
			UpdateTarget();
		}

		/// <summary>
		/// Gets or sets the template text.
		/// </summary>
		public string templateText
		{
			set
			{
				m_TemplateText = value;
			}
			get
			{
				return m_TemplateText ?? string.Empty;
			}
		}

		/// <summary>
		/// Updates the target MelnoliaTextBase or MelnoliaText.
		/// </summary>
		public void UpdateTarget()
		{
			MelnoliaTextBase target = GetComponent<MelnoliaTextBase>();

			// The Unity bool conversion also treats a destroyed component as absent.
			if ((bool)target)
			{
				target.text = TextLocalizationHelper.ExpandLocPlaceholders(templateText, 0, int.MaxValue);
			}
		}
	}
}
