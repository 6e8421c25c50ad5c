/*
 * Shows a translated string on a UI Text or, if there is none, on a TextMesh of the same
 * GameObject, and redraws it whenever val is assigned. With usesValue set, the translation of
 * LocalizedKey serves as a format string and val fills its {0} placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PeldeLix.Module.Language
{
	public class LocalizedTextBehaviour : MonoBehaviour
	{
		public string defaultValue = string.Empty;
		public string textMeshSortingLayer = string.Empty;

		private string _val = string.Empty;
		public string val
		{
			get { return _val; }
			// Every assignment redraws, but nothing is drawn while LocalizedTranslate has no
			// instance, and nothing redraws later on its own.
			set { _val = value; UpdateText(); }
		}


		public string LocalizedKey;
		public bool usesValue;
		private bool isText = true;
		private UnityEngine.UI.Text text;
		private TextMesh textMesh;


		// Use this for initialization
		void Start()
		{
			text = GetComponent<UnityEngine.UI.Text>();
			if (text == null)
			{
				textMesh = GetComponent<TextMesh>();
				if (textMesh == null)
					throw new System.Exception("LocalizedText need a Text or TextMesh component !");
				isText = false;
				if (textMeshSortingLayer != string.Empty)
					textMesh.GetComponent<MeshRenderer>().sortingLayerName = textMeshSortingLayer;
			}
			// Assigning through the property rather than _val runs the first UpdateText once the
			// component has been found.
			val = defaultValue;
		}

		public void UpdateText()
		{
			if (!LocalizedTranslate.isInitialized())
				return;
			if (isText)
			{
				if (usesValue)
					text.text = string.Format(LocalizedTranslate.GetLocalized(LocalizedKey), val);
				else
					text.text = LocalizedTranslate.GetLocalized(LocalizedKey);
			}
			else
			{
				if (usesValue)
					textMesh.text = string.Format(LocalizedTranslate.GetLocalized(LocalizedKey), val);
				else
					textMesh.text = LocalizedTranslate.GetLocalized(LocalizedKey);
			}
		}

		public void setValue(object o)
		{
			// The value is stored as text; a null argument throws on ToString.
			val = o.ToString();
		}
	}

}
