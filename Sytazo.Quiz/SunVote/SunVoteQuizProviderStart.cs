/*
 * Starts the provider's handset activities: sign-in, true/false or single-choice quizzes, and
 * timed races. Every activity started here builds a new SunVote object with mode 32 and passes its
 * start and stop calls to ActivateQuiz, which waits for the base and stops the previous activity
 * first. _activeQuiz keeps the latest stop call, so StopSignIn, StopQuiz and StopQuick all end
 * whichever activity is current.
 */
using System;
using SunVote;

namespace Sytazo.Quiz.SunVote
{
    public partial class SunVoteQuizProvider
    {
        /// <summary>
        /// Null until the first activity starts, so the stop methods use a null check; ActivateQuiz
        /// sets it even when starting failed.
        /// </summary>
        private ActiveQuiz _activeQuiz;

        public  void StartSignIn()
        {
            // The mode is fixed at 32 here, whatever PlateFormRunMode reports on the manager.
            var signIn = new SignInClass { PlateFormRunMode = 32 };
            // Both calls capture the same signIn object, so the later stop acts on the instance
            // that was started.
            ActivateQuiz(() =>
            {
                var errorCode = signIn.Start();                
                OnLog?.Invoke($"_signIn.Start   {errorCode}");
                return errorCode;
            }, () =>
            {
                var errorCode = signIn.Stop();
                OnLog?.Invoke($"_signIn.Stop   {errorCode}");
                return errorCode;
            });
        }

        public void SendQuizToAll(QuizType quizType, OptionsMode optionsMode, int optionsNumber)
        {
            switch (quizType)
            {
                case QuizType.Judge:
                    {
                        var judge = new TrueFalseClass { PlateFormRunMode = 32 };
                        // Start and stop codes go straight to ActivateQuiz without logging, unlike
                        // the other activities.
                        ActivateQuiz(() => judge.Start(), () => judge.Stop());
                    }
                    break;
                case QuizType.Single:
                    {
                        var choices = new ChoicesClass { PlateFormRunMode = 32 };

                        ActivateQuiz(() =>
                        {
                            var errorCode = choices.Start();
                            OnLog?.Invoke($"choices.Start {errorCode}");
                            return errorCode;
                        }, () =>
                        {
                            var errorCode = choices.Stop();
                            OnLog?.Invoke($"choices.Stop {errorCode}");
                            return errorCode;
                        });
                    }
                    break;
                // Nothing is sent, and the current activity keeps running.
                case QuizType.Multiple:
                    {
                    }
                    break;
            }
        }

        public void StartQuick(int quickNumber)
        {
            var rushAnswer = new RushAnswerClass { PlateFormRunMode = 32 };
            // The count lives in the captured parameter. Once quickNumber answers have come in,
            // later answers are dropped until a new race starts.
            rushAnswer.OnReceiveString += (tag, keyId, keyValue, keyTime) => 
            {
                // With quickNumber 3, the first three answers see 3, 2 and 1 and are raised, and
                // later ones see 0 or less. keyTime is multiplied by 1000 to give the milliseconds
                // argument.
                if (quickNumber-- > 0)
                    RaiseReveivedQuick(keyId, keyTime * 1000.0);
            };

            ActivateQuiz(() =>
            {
                var errorCode = rushAnswer.Start();
                OnLog?.Invoke($"rushAnswer.Start {errorCode}");
                return errorCode;
            }, () =>
            {
                var errorCode = rushAnswer.Stop();
                OnLog?.Invoke($"rushAnswer.Stop {errorCode}");
                return errorCode;
            });

        }
    }
}
