/*
 * Shows a feedback window where the player picks a rating with five star buttons and types text,
 * then posts both to a web form as a URL-encoded body. Init looks up nodes and wires signals once,
 * and OnOpen clears the text each time the window is shown. OnSubmitPressed starts an asynchronous
 * POST and closes the window at once. Later, OnRequestCompleted sets the current window to the
 * FeedbackPopUp id when an HTTP response arrives.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft
{
	public partial class FeedbackWindow : UIWindow
	{
		private const string FORM_URL         = "https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse";
		private const string FeedbackEntry    = "entry.1539030045";
		private const string StarCountEntry = "entry.554236496";
		private const string OSInfoEntry    = "entry.923928026";
		private HttpRequest _http;

		private LocalizedLabel      LabelTitle;
		private LocalizedLabel      LabelRating;
		private List<TextureButton> Stars;
		private bool                WasAStarPressed;
		/// <summary>
		/// Default rating, sent only if WasAStarPressed is set.
		/// </summary>
		private int StarsPressed = 3;
		/// <summary>
		/// Static so TextEditFocused can be read without an instance; it holds the text edit from
		/// the last Init, and reading it before any Init throws.
		/// </summary>
		private static TextEdit     FeedbackTextEdit;
		private TextureButton       ButtonClose;
		private BasicButton         ButtonSubmit;
		private Texture2D TextureHeartEmpty;
		private Texture2D TextureHeartFull;

		public override WindowId ID => WindowId.FeedbackWindow;

		public override UIWindow Init()
		{
			_http = GetNode<HttpRequest>("HTTPRequest");
			_http.RequestCompleted += OnRequestCompleted;

			LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init("FEEDBACK_TITLE");
			LabelRating = GetNode<LocalizedLabel>("LabelRating").Init("FEEDBACK_RATING");

			// star buttons
			Stars = new List<TextureButton>();

			for (int i = 1; i <= 5; i++)
			{
				var star = GetNode<TextureButton>($"Star_{i}");
				// Without this copy, all five handlers would share the loop variable and see its
				// final value.
				int starIndex = i; // capture so the lambda has the right value
				star.Pressed += () => OnStarPressed(starIndex);
				Stars.Add(star);
			}

			FeedbackTextEdit = GetNode<TextEdit>("FeedbackTextEdit");
			
			ButtonClose = GetNode<TextureButton>("NinePatchRect/CloseButton");
			ButtonSubmit = GetNode<BasicButton>("ButtonSubmit").Init("BUTTON_SEND");
			ButtonClose.Pressed += Gameplay.CloseCurrentWindow;
			ButtonSubmit.Pressed += OnSubmitPressed;
			TextureHeartEmpty = ResourceLoader.Load<Texture2D>("res://Art/rating_star_empty.png", null, ResourceLoader.CacheMode.Reuse);
			TextureHeartFull  = ResourceLoader.Load<Texture2D>("res://Art/rating_star_full.png", null, ResourceLoader.CacheMode.Reuse);
			
			RefreshStarDisplay(3); // default 3 stars
			
			return this;
		}

		private void OnStarPressed(int starIndex)
		{
			WasAStarPressed = true;
			StarsPressed = starIndex;
			RefreshStarDisplay(StarsPressed);
		}

		private void RefreshStarDisplay(int starCount)
		{
			for (int i = 0; i < Stars.Count; i++)
			{
				// Star index i is zero-based, so starCount 3 fills stars 0 to 2 and starCount 0
				// leaves all five empty.
				bool isFull = i < starCount;
				Stars[i].TextureNormal = isFull ? TextureHeartFull : TextureHeartEmpty;
			}
		}

		public override void OnOpen()
		{
			GD.Print("FeedbackWindow: Opened.");
			WasAStarPressed = false;
			FeedbackTextEdit.Text = "";
			StarsPressed = 3; // default to 3 stars
		}
		
		public override void OnClose()
		{
			GD.Print("FeedbackWindow: Closed.");
			ReleaseFocus();
		}

		public static bool TextEditFocused => FeedbackTextEdit.HasFocus();
		public override void OnLocalizationChanged()
		{
			LabelTitle.OnLocalizationChanged();
			LabelRating.OnLocalizationChanged();
			ButtonSubmit.OnLocalizationChanged();
		}

		private void OnSubmitPressed()
		{
			GD.Print("FeedbackWindow: Submit button pressed.");
			var feedbackEntryData = FeedbackTextEdit.Text;
			GD.Print($"FeedbackWindow: Submitted feedback with {StarsPressed} stars and text: {feedbackEntryData}");
			var commandLine = new List<string>();
			// The version name, system date and text are joined with spaces and escaped together
			// as one field value.
			commandLine.Add($"{FeedbackEntry}={Uri.EscapeDataString(Consts.VersionName + " " + Time.GetDateStringFromSystem() + " " + feedbackEntryData)}");
			// With no star pressed this adds an empty entry, so the body reads like "a=x&&c=y".
			commandLine.Add(WasAStarPressed ? $"{StarCountEntry}={StarsPressed}" : "");
			commandLine.Add($"{OSInfoEntry}={OS.GetName()}");
			var body = string.Join("&", commandLine);

			string[] headers = { "Content-Type: application/x-www-form-urlencoded" };
			var result = _http.Request(
				FORM_URL,
				headers,
				HttpClient.Method.Post,
				body);
			// Request only reports whether the request could start; the reply comes later through
			// RequestCompleted.
			if (result != Error.Ok)
				GD.PrintErr("HTTP request error: ", result);
			// The window closes whether or not the request started.
			Gameplay.CloseCurrentWindow();
			ReleaseFocus();
		}

		private void OnRequestCompleted(
			long result,
			long responseCode,
			string[] headers,
			byte[] body
		)
		{
			GD.Print($"Google Form response code: {responseCode}");

			// Treat no response (responseCode 0) as failure
			if (responseCode == 0)
			{
				GD.PrintErr("No response – maybe offline?");
				return;
			}
			Gameplay.SetCurrentWindowId(WindowId.FeedbackPopUp);
		}

		public override void Process(float delta)
		{
		}
	}
}
