/*
 * Takes the Safety Quiz exam (E1, row 3 of Safety Training, three questions) through the tablet
 * app and checks its screens and the server's log. The right answers are choice 0, then 1, then 0,
 * as the first test shows by scoring 3 of 3. Answers are kept in the server's memory, so they
 * survive leaving the exam within one run.
 */
using Xunit;

namespace Tablet.Tests
{
    public class ExamTests
    {
        [Fact]
        public void AWholeExamIsAnsweredSubmittedAndScoredAndCannotBeTakenTwice()
        {
            using (var server = new ServerRun())
            {
                // Commands 3 to 7 answer each question in turn, and Done (s[8]) submits. The first
                // OK dismisses the notice, so s[9] shows the score. The second OK returns to the
                // category, and reopening the exam is then refused.
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 3",
                    "check rdoAnswers 0", "click btnNext", "check rdoAnswers 1", "click btnNext", "check rdoAnswers 0",
                    "click btnDone", "press OK", "press OK", "item lstCategory 3");
                Assert.Contains("TextView #txtExamName \"Safety Quiz\" color=#1F3A5F", s[2]);
                Assert.Contains("TextView #lblQuestionProgress \"Question 1 of 3\"", s[2]);
                Assert.Contains("TextView #txtQuestion \"What do you wear on the floor?\" color=#000000", s[2]);
                Assert.Contains("RadioGroup #rdoAnswers bg=#F4F6F8\n    [0] RadioButton ( ) \"Safety shoes\" color=#333333 size=28.9\n    [1] RadioButton ( ) \"Sandals\" color=#333333 size=28.9\n", s[2]);
                // Done stays disabled until every question has an answer; s[7], taken after the
                // third answer, shows it enabled.
                Assert.Contains("Button #btnDone \"Done\" size=14 disabled", s[2]);
                Assert.Contains("[0] RadioButton (x) \"Safety shoes\"", s[3]);
                Assert.Contains("TextView #lblQuestionProgress \"Question 3 of 3\"", s[7]);
                Assert.Contains("Button #btnDone \"Done\" size=14\n", s[7]);
                Assert.Contains("[dialog] \"Your exam has been submitted.\" [OK]", s[8]);
                // 3 right out of 3 gives 3 * 100 / 3 = 100%.
                Assert.Contains("[dialog] \"Your Exam Score is: 3 of 3 - 100%\" [OK]", s[9]);
                Assert.Contains("[CategoryActivity]", s[10]);
                Assert.Contains("[dialog] \"You have already completed this exam.\" [OK]", s[11]);
                Assert.Contains("LOG alice E1: OpenExam\nLOG alice E1: View Question 1\nLOG alice E1: Answered Question 1\n", server.Log);
                Assert.Contains("LOG alice E1: Answered Question 3\nLOG alice E1: exam completed\n", server.Log);
            }
        }

        [Fact]
        public void WrongAnswersBelowTheExamsRuleAreNotAccepted()
        {
            using (var server = new ServerRun())
            {
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 3",
                    "check rdoAnswers 1", "click btnNext", "check rdoAnswers 0", "click btnNext", "check rdoAnswers 0", "click btnDone");
                Assert.Contains("[dialog] \"Some answers are not correct. Please review them.\"", s[8]);
                Assert.DoesNotContain("exam completed", server.Log);
            }
        }

        [Fact]
        public void AnsweringTheLastQuestionWithOthersOpenGoesBackToTheFirstOpenOne()
        {
            using (var server = new ServerRun())
            {
                // Both Next clicks leave questions 1 and 2 unanswered. Answering question 3
                // triggers the prompt (s[5]), and OK returns to question 1.
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 3", "click btnNext", "click btnNext", "check rdoAnswers 0", "press OK");
                Assert.Contains("[dialog] \"Please answer every question.\" [OK]", s[5]);
                Assert.Contains("TextView #lblQuestionProgress \"Question 1 of 3\"", s[6]);
                Assert.Contains("Button #btnDone \"Done\" size=14 disabled", s[6]);
            }
        }

        [Fact]
        public void AnExamLeftPartWayResumesAtTheFirstOpenQuestionWithEarlierAnswersKept()
        {
            using (var server = new ServerRun())
            {
                // Question 1 is answered wrong and the exam is left. Reopening starts at question
                // 2 (s[6]), the first one without an answer. Prev then shows the kept answer for
                // question 1 before it is changed.
                var s = new DeviceRun(server).Run("item lstMenu 1", "item lstCategory 3", "check rdoAnswers 1", "back", "press Yes",
                    "item lstCategory 3", "click btnPrev", "check rdoAnswers 0");
                Assert.Contains("[dialog] \"You have not finished this exam. Leave anyway?\" [Yes] [No]", s[4]);
                Assert.Contains("[CategoryActivity]", s[5]);
                Assert.Contains("TextView #lblQuestionProgress \"Question 2 of 3\"", s[6]);
                Assert.Contains("[1] RadioButton (x) \"Sandals\"", s[7]);
                Assert.Contains("[0] RadioButton (x) \"Safety shoes\"", s[8]);
                Assert.Contains("[1] RadioButton ( ) \"Sandals\"", s[8]);
                // Replacing an existing answer is logged as a change, not as a new answer.
                Assert.Contains("LOG alice E1: Changed Answered Question 1", server.Log);
            }
        }
    }
}
