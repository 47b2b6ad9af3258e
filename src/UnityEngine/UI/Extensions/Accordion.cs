/*
 * Holds the transition style and duration, 0.3 seconds by default, for an accordion group. It
 * requires a vertical layout group, a content size fitter and a toggle group on the same object.
 */
using System;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions {
	[RequireComponent(typeof(VerticalLayoutGroup), typeof(ContentSizeFitter), typeof(ToggleGroup))]
	[AddComponentMenu("UI/Extensions/Accordion/Accordion Group")]
	public class Accordion : MonoBehaviour {

		/// Type of the transition.
		public enum Transition {
			Instant,
			Tween,
		}

		[SerializeField]
		private Transition m_Transition;
		[SerializeField]
		private float m_TransitionDuration = 0.3f;


		public Accordion.Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public float transitionDuration { get { return m_TransitionDuration; } set { m_TransitionDuration = value; } }
	}
}
