/*
 * Runs one exam screen: it reads the exam ID and name from the launching intent, shows a score
 * dialog and stops if the database marks the exam completed, and otherwise loads questions on a
 * background thread. Run is started as a Java thread for the first load and for each navigation
 * step. It fetches question IDs, saved answers and any uncached questions from CDatabase, then
 * posts message 0 or 1 to a handler, which either renders the choices through LoadList or shows
 * the lost-connection alert. Picking a choice saves it at once and updates the in-memory answers,
 * and Done asks the database whether the exam may be completed before showing the score or
 * exiting.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Preferences;
using Android.Graphics;
using com.fenrevio.android.objects;
using com.fenrevio.android.objects.MediaAPI;

namespace com.fenrevio.android.tablet
{
    [Activity (Label = "FenreVio", Icon = "@drawable/Icon", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class ExamQuestionsActivity: Activity, Java.Lang.IRunnable
	{
		private Button btnPrev;
		private Button btnDone;
		private Button btnNext;
		private TextView txtQuestion;
		private RadioGroup rdoAnswers;
		private TextView txtExamName;
		private TextView lblQuestionProgress;
		private LinearLayout parentLayout;

		private CDatabase _db;
		private ProgressDialog pbarDialog;
		private Android.OS.Handler handler;

		private AlertDialog dlgAccept;

		/// <summary>
		/// One entry per question as "questionID|answerID"; an empty part after the bar means
		/// unanswered, and NumberAnswered, Run and CheckIfDone all rely on that format.
		/// </summary>
		private List<string> userAnswers = new List<string>();
		/// <summary>
		/// Question IDs in exam order; an empty list tells Run it is doing the first load.
		/// </summary>
		private List<string> questionList = new List<string>();
		/// <summary>
		/// Questions fetched so far, always a prefix of questionList, so questions[k] matches
		/// questionList[k] and the list only grows.
		/// </summary>
		private List<CExamQuestion> questions = new List<CExamQuestion>();

		private string examQuestionMediaID = "";
		private string examName = "";

		private CMedia media;

		/// <summary>
		/// Set once from questionList.Count on the first load and used to decide when Next is
		/// disabled.
		/// </summary>
		private int numberOfQuestions;
		/// <summary>
		/// Zero-based position of the shown question, changed on the UI thread and read by Run on
		/// its worker thread.
		/// </summary>
		private int currentQuestionIndex;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.ExamQuestionsView);

			try
			{
				// Builds the title from the package version name and code; any failure is
				// swallowed and the default title stays.
				string version = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionName;	
				string versioncode = this.PackageManager.GetPackageInfo(this.PackageName, 0).VersionCode.ToString();		
				Title = "FenreVio " + version + "." + versioncode;		
			}
			catch{}


			parentLayout = FindViewById<LinearLayout> (Resource.Id.parentLayout);
			btnPrev = FindViewById<Button>(Resource.Id.btnPrev);
			btnDone = FindViewById<Button>(Resource.Id.btnDone);
			btnNext = FindViewById<Button>(Resource.Id.btnNext);
			txtQuestion = FindViewById<TextView> (Resource.Id.txtQuestion);
			rdoAnswers = FindViewById<RadioGroup> (Resource.Id.rdoAnswers);
			txtExamName = FindViewById<TextView> (Resource.Id.txtExamName);
			lblQuestionProgress = FindViewById<TextView> (Resource.Id.lblQuestionProgress);
			_db = new CDatabase ();


			{
				btnPrev.Enabled = false;
				// Both extras are required; without extras this line throws outside any try block.
				examQuestionMediaID = Intent.Extras.GetString ("examQuestionMediaID");
				examName = Intent.Extras.GetString ("examName");
				txtExamName.Text = examName;

				try{
					// A completed exam never reaches the loader: the dialog's OK goes straight to
					// ShowScoreAndExit and OnCreate returns before the handler and buttons are
					// wired.
					if(_db.ExamCompleted(examQuestionMediaID))
					{
						string title = "";
						string message = "";
						CGlobals.GetSkinMessage("ExamQuestionsView", "AlreadyDone",ref title, ref message);

						var builder = new AlertDialog.Builder (this);
						builder.SetMessage (message);
						builder.SetPositiveButton ("OK", (sender, args) => 
						                             
						{
							ShowScoreAndExit ();
						});
						dlgAccept = builder.Create ();
						dlgAccept.Show ();

						return;
					}

					// Media is kept for ShowScoreAndExit and btnDone_Click, which read MediaGID
					// and ParentID from it.
					media = _db.GetMediaById(examQuestionMediaID);
				}

				catch{
					string title = "";
					string message = "";
					CGlobals.GetSkinMessage("General", "LostConnection",ref title, ref message);
					var alert = new AlertDialog.Builder (this);
					alert.SetMessage (message);
					alert.SetPositiveButton ("OK", (sender, args) => 
					                         {
						ExitExam ();
					});
					alert.Create ().Show ();
					return;
				}

				
				if(userAnswers.Count != 0)
				{
					if(NumberAnswered() == userAnswers.Count)
					{
						btnDone.Enabled = true;
					}
					else
					{
						btnDone.Enabled = false;
					}
					
				}
				else
				{
					btnDone.Enabled = false;
				}

			}

			// Skins the layout and text views, then sizes the progress label to match the question
			// text in pixels.
			CGlobals.GetSkin ("ExamQuestionsView", ref parentLayout, ref txtQuestion, ref txtExamName);
			lblQuestionProgress.SetTextSize(Android.Util.ComplexUnitType.Px, txtQuestion.TextSize);
			btnNext.Click += new EventHandler (btnNext_Click);
			btnPrev.Click += new EventHandler (btnPrev_Click);
			btnDone.Click += new EventHandler (btnDone_Click);

			// The handler is created here on the UI thread, so HandlerHandleMessage runs there,
			// and it must exist before the thread below calls Run.
			handler = new Android.OS.Handler (instance => 
			                                 {
				HandlerHandleMessage (instance);
			});


			try
			{
				_db.LogMediaAction(examQuestionMediaID, "OpenExam");
			}
			catch{
				string title = "";
				string message = "";
				CGlobals.GetSkinMessage("General", "LostConnection",ref title, ref message);
				var alert = new AlertDialog.Builder (this);
				alert.SetMessage (message);
				alert.SetPositiveButton ("OK", (sender, args) => 
				                         {
					ExitExam ();
				});
				alert.Create ().Show ();
				return;
			}



			// The cancelable progress dialog is dismissed by HandlerHandleMessage once Run posts
			// its result.
			pbarDialog = ProgressDialog.Show (this, "", "Loading...", true, true);
			new Java.Lang.Thread (this).Start ();
			
		}

		/// <summary>
		/// Used as the OK action of alerts that only need closing.
		/// </summary>
		void OkPressed ()
		{
			
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			Finish ();
		}


		/// <summary>
		/// Counts entries whose part after the bar is non-empty; e.g. "q1|a3","q2|" gives 1.
		/// </summary>
		int NumberAnswered()
		{
			int numAnswered = 0;

			foreach(string answer in userAnswers)
			{
				if(answer.Split('|')[1] != "")
				{
					numAnswered++;
				}
			}

			return numAnswered;
		}

		/// <summary>
		/// Logs CloseExam first, then asks with the NotDone message whether to leave; Yes finishes
		/// the activity and No leaves the exam open.
		/// </summary>
		public override void OnBackPressed ()
		{
			try{

				_db = new CDatabase ();
				_db.LogMediaAction(examQuestionMediaID, "CloseExam");

				if(!btnDone.Enabled)
				{
					string title = "";
					string message = "";
					CGlobals.GetSkinMessage("ExamQuestionsView", "NotDone",ref title, ref message);
					
					var builder = new AlertDialog.Builder (this);
					builder.SetMessage (message);
					builder.SetPositiveButton ("Yes", (sender, args) => 
					                             
					                             {
						ExitExam ();
					});
					builder.SetNegativeButton ("No", (sender, args) => 
					                             
					                             {
						NoExit ();
					});
					
					dlgAccept = builder.Create ();
					dlgAccept.Show ();
				}
				else
				{
					string title = "";
					string message = "";
					CGlobals.GetSkinMessage("ExamQuestionsView", "NotDone",ref title, ref message);
					
					var builder = new AlertDialog.Builder (this);
					builder.SetMessage (message);
					builder.SetPositiveButton ("Yes", (sender, args) => 
					                             
					                             {
						ExitExam ();
					});
					builder.SetNegativeButton ("No", (sender, args) => 
					                             
					                             {
						NoExit ();
					});
					
					dlgAccept = builder.Create ();
					dlgAccept.Show ();
				}
			}
				catch{
					string title = "";
					string message = "";
					CGlobals.GetSkinMessage("General", "LostConnection",ref title, ref message);
					var alert = new AlertDialog.Builder (this);
					alert.SetMessage (message);
					alert.SetPositiveButton ("OK", (sender, args) => 
					                         {
						ExitExam ();
					});
					alert.Create ().Show ();
				}
		}

		void NoExit()
		{
		}

		void ExitExam()
		{
			Finish ();
		}

		/// <summary>
		/// Without media it just returns Ok; otherwise the database decides whether a score dialog
		/// is shown before the Ok result is set and the activity ends.
		/// </summary>
		void ShowScoreAndExit()
		{
			if (media != null) {
				try {
					if (_db.ShowScore (media.MediaGID)) {
						CExamScore score = _db.ScoreExam (media.MediaGID);
						// Points divided by question count, times 100, rounded to two decimal
						// places for the message.
						Decimal percent = Math.Round ((score.ExamUserPoints / score.NumberOfQuestions) * 100, 2);
						
						var alert = new AlertDialog.Builder (this);
						alert.SetMessage ("Your Exam Score is: " + score.ExamUserPoints + " of " + score.NumberOfQuestions + " - " + percent.ToString () + "%");
						alert.SetPositiveButton ("OK", (sender, args) => {
							ExitExamCompleted ();
								
						});
						
						dlgAccept = alert.Create ();
						dlgAccept.Show ();
					} else {
						SetResult (Result.Ok);
						Finish ();
					}
				} catch {
					string title = "";
					string message = "";

					CGlobals.GetSkinMessage ("General", "LostConnection", ref title, ref message);
					var alert = new AlertDialog.Builder (this);
					alert.SetMessage (message);
					alert.SetPositiveButton ("OK", (sender, args) => {
						ExitExam ();
					});
					alert.Create ().Show ();
					return;
				}
			} 
			else 
			{
				SetResult (Result.Ok);
				Finish ();
			}
			
		}

		void ExitExamCompleted()
		{
			SetResult (Result.Ok);
			Finish ();
		}

		/// <summary>
		/// Completion is decided by the database, not by the local answer list; the Done button
		/// only gates when this can be reached.
		/// </summary>
		void btnDone_Click(object sender, EventArgs e)
		{
			
			try{
				_db = new CDatabase ();
				if (_db.CanContinueAfterExam (examQuestionMediaID)) {
					var alert = new AlertDialog.Builder (this);
					
					// A non-empty ParentID selects the AllCorrect message, an empty one the Submit
					// message.
					if (media.ParentID != "") {
						string title = "";
						string message = "";
						CGlobals.GetSkinMessage ("ExamQuestionsView", "AllCorrect", ref title, ref message);
						alert.SetMessage (message);
					} else {
						string title = "";
						string message = "";
						CGlobals.GetSkinMessage ("ExamQuestionsView", "Submit", ref title, ref message);
						alert.SetMessage (message);
					}
					
					alert.SetPositiveButton ("OK", (sender2, args) => {
						ShowScoreAndExit ();
							
					});
					
					dlgAccept = alert.Create ();
					dlgAccept.Show ();
					
					// Show does not block, so the exam is marked complete before the user presses
					// OK.
					_db.CompleteExam (examQuestionMediaID);
				} else {
					// When the database refuses, only the NotCorrect message is shown, with no
					// button and no navigation.
					string title = "";
					string message = "";
					CGlobals.GetSkinMessage ("ExamQuestionsView", "NotCorrect", ref title, ref message);
					var alert = new AlertDialog.Builder (this);
					alert.SetMessage (message);
					
					dlgAccept = alert.Create ();
					dlgAccept.Show ();
				}
			}
			catch{
				string title = "";
				string message = "";
				CGlobals.GetSkinMessage("General", "LostConnection",ref title, ref message);
				var alert = new AlertDialog.Builder (this);
				alert.SetMessage (message);
				alert.SetPositiveButton ("OK", (sender2, args) => 
				                         {
					OkPressed ();
				});
				alert.Create ().Show ();
				
			}
			
		}

		/// <summary>
		/// Moves back one question, sets both navigation buttons for the new index and reloads
		/// through Run; Run sets the buttons again after loading.
		/// </summary>
		void btnPrev_Click(object sender, EventArgs e)
		{
			currentQuestionIndex--;

			if (currentQuestionIndex == 0) {
				btnPrev.Enabled = false;
			} else {
				btnPrev.Enabled = true;
			}

			if (currentQuestionIndex == numberOfQuestions - 1) {
				btnNext.Enabled = false;
			} else {
				btnNext.Enabled = true;
			}

			// Each step starts a new thread with the same IRunnable, so Run sees the updated
			// currentQuestionIndex.
			pbarDialog = ProgressDialog.Show (this, "", "Loading...", true, true);
			new Java.Lang.Thread (this).Start ();
		}

		/// <summary>
		/// Mirror of btnPrev_Click moving forward; e.g. with 5 questions going from index 3 to 4
		/// disables Next.
		/// </summary>
		void btnNext_Click(object sender, EventArgs e)
		{
			currentQuestionIndex++;

			if (currentQuestionIndex == 0) {
				btnPrev.Enabled = false;
			} else {
				btnPrev.Enabled = true;
			}

			if (currentQuestionIndex == numberOfQuestions - 1) {
				btnNext.Enabled = false;
			} else {
				btnNext.Enabled = true;
			}

			pbarDialog = ProgressDialog.Show (this, "", "Loading...", true, true);
			new Java.Lang.Thread (this).Start ();

		}

		/// <summary>
		/// Runs off the UI thread, so it touches views only inside RunOnUiThread and reports
		/// completion or failure to the handler.
		/// </summary>
		public void Run()
		{
			
			try
			{
				
				_db = new CDatabase ();
				bool fromScratch = false;

				// The first load fetches IDs and, if none are held yet, the saved answers, then
				// resets the index to 0.
				if(questionList.Count == 0)
				{
					fromScratch = true;
					questionList = _db.GetQuestionIDs(examQuestionMediaID);

					if(userAnswers.Count == 0)
					{
						userAnswers = _db.GetUserAnswers(examQuestionMediaID);
					}

					numberOfQuestions = questionList.Count;

					currentQuestionIndex = 0;
				}

				// Jumps to the first unanswered question and loads all questions up to it; with
				// answers "q1|a","q2|","q3|" the index becomes 1 and questions 0 and 1 are
				// fetched.
				if(fromScratch)
				{
					int i = 0;
					foreach(string answer in userAnswers)
					{
						if(answer.Split('|')[1] == "")
						{
							currentQuestionIndex = i;
							break;
						}
						i++;
					}

					// If every question is answered the loop ends with i equal to the count, so i
					// drops to the last index and all questions load while the index stays 0.
					if(i == userAnswers.Count)
					{
						i--;
					}

					for(int j = 0; j <= i; j++)
					{
						questions.Add(_db.GetQuestion(questionList[j]));
					}
				}
				else
				{
					// After the first load it fetches questions in order until the current index
					// is cached, which keeps the prefix rule on questions.
					lock(questions)
					{
						while(questions.Count - 1 <  currentQuestionIndex)
						{
							questions.Add(_db.GetQuestion(questionList[questions.Count]));
						}
					}
				}

				// Logs the question's own QuestionIndex value, not the list position.
				_db.LogMediaAction(examQuestionMediaID, "View Question " + questions[currentQuestionIndex].QuestionIndex);
				
				RunOnUiThread(() => {

					txtQuestion.Text = questions[currentQuestionIndex].QuestionText;
					lblQuestionProgress.Text = "Question " + (currentQuestionIndex + 1) + " of " + questionList.Count; 

					if (currentQuestionIndex == 0) {
						btnPrev.Enabled = false;
					} else {
						btnPrev.Enabled = true;
					}
					
					if (currentQuestionIndex == numberOfQuestions - 1) {
						btnNext.Enabled = false;
					} else {
						btnNext.Enabled = true;
					}

					// Done becomes enabled only when every entry in userAnswers has an answer.
					if(NumberAnswered() == userAnswers.Count)
					{
						btnDone.Enabled = true;
					}
					else
					{
						btnDone.Enabled = false;
					}
					
				});
				
				
				// Message 0 makes the handler build the answer list; any exception above sends 1
				// instead.
				handler.SendEmptyMessage(0);
			}
			catch{
				handler.SendEmptyMessage(1);
			}
		}
		
		/// <summary>
		/// Runs on the UI thread; both paths dismiss the progress dialog, and failure disables all
		/// three buttons before showing the LostConnection alert.
		/// </summary>
		protected void HandlerHandleMessage(Message msg)
		{
			if(msg.What == 0)
			{
				LoadList();
				
				pbarDialog.Dismiss();
			}
			else
			{
				btnDone.Enabled = false;
				btnPrev.Enabled = false;
				btnNext.Enabled = false;
				pbarDialog.Dismiss();
				string title = "";
				string message = "";
				CGlobals.GetSkinMessage("General", "LostConnection",ref title, ref message);
				var alert = new AlertDialog.Builder (this);
				alert.SetMessage (message);
				alert.SetPositiveButton ("OK", (sender2, args) => 
				                             
				                             {
					OkPressed ();
				});
				alert.Create ().Show ();
				
			}
		}
		
		/// <summary>
		/// Rebuilds the radio group for the current question, preselecting the saved answer and
		/// adding a one-pixel gray bar after each choice.
		/// </summary>
		private void LoadList()
		{
			
			// Clear out any old controls:
			rdoAnswers.RemoveAllViews();
			rdoAnswers.VerticalScrollBarEnabled = true;
			
			string userAnswer = "";
			foreach(string answer in userAnswers)
			{
				// Matches by prefix, so the first entry whose text begins with the question ID is
				// taken.
				if(answer.StartsWith(questions[currentQuestionIndex].ExamQuestionID))	
				{
					userAnswer = answer.Split('|')[1];
					break;
				}
			}

			
			foreach(CAnswer p in questions[currentQuestionIndex].Answers)
			{
				RadioButton btn = new RadioButton(this);  
				// The handler is attached before Checked is set, so preselecting a saved answer
				// also goes through btn_CheckedChange.
				btn.CheckedChange += new EventHandler<CompoundButton.CheckedChangeEventArgs>(btn_CheckedChange);
				btn.Tag = p.AnswerID;
				btn.Text = p.AnswerText;

				if (userAnswer == p.AnswerID) 							
				{
					btn.Checked = true;
				}
				else
				{
					btn.Checked = false;
				}

				
				CGlobals.GetSkin("ExamQuestionsView",ref rdoAnswers, ref btn);
				rdoAnswers.AddView(btn);
				
				// The separator bars are plain views, so loops over the group's children check
				// each child for RadioButton.
				View bar = new View(this);
				bar.LayoutParameters = new RadioGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.FillParent,1);
				bar.SetBackgroundColor(Color.Gray);
				rdoAnswers.AddView(bar);

			}
			
		}
	
		/// <summary>
		/// On the last question with answers still missing, warns with NotAllAnswered and reloads
		/// at the first unanswered question.
		/// </summary>
		void CheckIfDone ()
		{
			if (currentQuestionIndex == questionList.Count - 1 && NumberAnswered() != userAnswers.Count) {
				string title = "";
				string message = "";
				CGlobals.GetSkinMessage ("ExamQuestionsView", "NotAllAnswered", ref title, ref message);
				
				
				var alert = new AlertDialog.Builder (this);
				alert.SetMessage (message);
				alert.SetPositiveButton ("OK", (sender, args) => {
					OkPressed ();
				});
				
				
				
				dlgAccept = alert.Create ();
				dlgAccept.Show ();
				
				// Same search as in Run; if all are answered i ends at the last index.
				int i = 0;

				foreach(string answer in userAnswers)
				{
					if(answer.Split('|')[1] == "")
					{
						
						currentQuestionIndex = i;
						break;
					}
					i++;
				}
				
				
				if(i == userAnswers.Count)
				{
					i--;
				}

				currentQuestionIndex = i;

				pbarDialog = ProgressDialog.Show (this, "", "Loading...", true, true);
				new Java.Lang.Thread (this).Start ();
			}
		}
		
		/// <summary>
		/// Shows the LostConnection alert, disables Done and clears every choice other than
		/// answerID.
		/// </summary>
		private void LostConnection (string answerID)
		{
			
			string title = "";
			string message = "";
			CGlobals.GetSkinMessage ("General", "LostConnection", ref title, ref message);
			
			var alert = new AlertDialog.Builder (this);
			alert.SetMessage (message);
			alert.SetPositiveButton ("OK", (sender, args) => {
				OkPressed ();
			});
			
			alert.Create ().Show ();
			btnDone.Enabled = false;
			
			
			// Only radio buttons are checked; the separator views are skipped.
			for (int i = 0; i < rdoAnswers.ChildCount; i++) {
				if (rdoAnswers.GetChildAt(i) is RadioButton) {
					RadioButton choice = (RadioButton)rdoAnswers.GetChildAt(i);				
					if (choice.Tag.ToString () != answerID) {
						choice.Checked = false;
					}
				}
			}
		}
		
		/// <summary>
		/// Acts only on a newly checked button: saves its Tag as the answer, updates userAnswers,
		/// refreshes Done, clears the other choices and then calls CheckIfDone.
		/// </summary>
		private void btn_CheckedChange (object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			
			//Radio button was checked add this to user answers list, remove old answer for this question.
			if (e.IsChecked) {
				string answerId = ((RadioButton)sender).Tag.ToString ();			
				
				try {
					List<string> answers = new List<string>();
					answers.Add(answerId);
					_db = new CDatabase();
					_db.SaveUserAnswer(questions[currentQuestionIndex].ExamQuestionID, answers);

					// Replaces the first entry that starts with the question ID; if none matches,
					// the list is left unchanged.
					for(int i = 0; i < userAnswers.Count; i++)
					{
						if(userAnswers[i].StartsWith(questions[currentQuestionIndex].ExamQuestionID))
						{
							// A non-empty saved answer logs a change only when it differs; an
							// empty one logs a first answer.
							if(userAnswers[i].Split('|')[1] != "")
							{
								if(questions[currentQuestionIndex].ExamQuestionID + "|" + answerId != userAnswers[i])
								{
									_db.LogMediaAction(examQuestionMediaID, "Changed Answered Question " + questions[currentQuestionIndex].QuestionIndex);
								}
								userAnswers[i] = questions[currentQuestionIndex].ExamQuestionID + "|" + answerId;
								break;
							}
							else
							{
								_db.LogMediaAction(examQuestionMediaID, "Answered Question " + questions[currentQuestionIndex].QuestionIndex);
								userAnswers[i] = questions[currentQuestionIndex].ExamQuestionID + "|" + answerId;
								break;
							}
						}
					}


					// Done is recomputed from the updated list so it enables on the last missing
					// answer.
					if(NumberAnswered() == userAnswers.Count)
					{
						btnDone.Enabled = true;
					}
					else
					{
						btnDone.Enabled = false;
					}

					
					// Unchecks every other radio button so only the chosen Tag stays selected.
					for (int i = 0; i < rdoAnswers.ChildCount; i++) {
						if (rdoAnswers.GetChildAt(i) is RadioButton) {
							RadioButton choice = (RadioButton)rdoAnswers.GetChildAt(i);				
							if (choice.Tag.ToString () != answerId) {
								choice.Checked = false;
							}
						}
					}

					CheckIfDone();
				} catch {
					// Any failure in saving or logging clears the other choices and disables Done.
					LostConnection (answerId);
				}
			}	
		}

	}
}
