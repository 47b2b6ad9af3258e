namespace CloudQuiz {
	/// <summary>
	/// The handler of Client's OnConnect, OnReady and OnUpdated events.
	/// </summary>
	public delegate void CQuizEvtHandler(object sender, CQuizEventArgs args);
}
