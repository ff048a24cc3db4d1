/*
 * Counts a server-sent timer down by one second on each TimerHandler tick and raises events as it
 * changes. UpdateTimer loads the seconds remaining, an optional skip cost and a hashCode from
 * GSData. It subscribes OnTick only while time remains and completes at once when none does.
 * OnTick decrements the count, refreshes the skip cost and calls CompleteTimer at zero, which
 * unsubscribes and raises timerCompleteEvent.
 */
using UnityEngine;
using GameSparks.Core;
using Backend.Service;

namespace Backend.Model
{
	public class TimerModel
	{
        public delegate void TimerTick();
        public event TimerTick TimerTickEvent;

        public delegate void TimerUpdated();
        public event TimerUpdated timerUpdatedEvent;

        public delegate void TimerComplete();
        public event TimerComplete timerCompleteEvent;

		public string timerID{ get; protected set; }
		public int secondsRemaining{ get; protected set; }
		public int costToSkip{ get; protected set; }
        public bool active { get; protected set; }

        public int hashCode { get; protected set; }

        bool haveCost = false;

        ~TimerModel()
        {
            Debug.Log("Timer Model :: Destructor :: short code : " + timerID);

            TimerHandler.tickEvent -= OnTick;
        }

		public TimerModel(){
		}

		public TimerModel(string timerID){
			this.timerID = timerID;
		}

		public TimerModel(GSData data){
			UpdateTimer (data);
		}

		public void UpdateTimer(GSData data){
			timerID = data.GetString("shortCode");
			UpdateTimer(timerID, data);
		}

		public void UpdateTimer(string timerId, GSData data){

			this.timerID = timerId;
			// The payload must hold secRemaining, because .Value on an empty nullable throws.
			this.secondsRemaining = data.GetInt("secRemaining").Value; 
			// Once haveCost is set, it stays true across later updates until CompleteTimer clears
			// it.
			if(data.ContainsKey("canBeSkipped") || data.ContainsKey("payToSkip")){
				this.haveCost = true;

                this.costToSkip = TimerService.GetCostToSkip(this.secondsRemaining);
			}

            if(data.ContainsKey("hashCode"))
            {
                this.hashCode = data.GetInt("hashCode").Value;
            }
            else
            {
                this.hashCode = 0;
            }

            this.active = this.secondsRemaining > 0;

            // Removing before adding keeps a single subscription when UpdateTimer is called again
            // on a timer that is already active.
            TimerHandler.tickEvent -= OnTick;

            if (this.active)
            {
                TimerHandler.tickEvent += OnTick;
            }

            // Listeners see the update before completion: a payload with 0 seconds raises
            // timerUpdatedEvent and then timerCompleteEvent.
            if (timerUpdatedEvent != null)
            {
                timerUpdatedEvent();
            }

            if (this.secondsRemaining <= 0)
            {
                CompleteTimer();
            }
		}

        void OnTick()
        {
            if (!this.active)
                return;

            this.secondsRemaining = this.secondsRemaining - 1;

            if(TimerTickEvent != null)
            {
                TimerTickEvent();
            }

            // The cost is recomputed only when a listener exists, and timerUpdatedEvent fires only
            // when the value from TimerService changes.
            if (this.haveCost && this.timerUpdatedEvent != null)
            {
                int cost = TimerService.GetCostToSkip(this.secondsRemaining);

                if(cost != this.costToSkip)
                {
                    this.costToSkip = cost;
                    this.timerUpdatedEvent();
                }
            }

            // Using <= also completes a timer whose count is already below zero.
            if (this.secondsRemaining <= 0)
            {
                CompleteTimer();
            }
        }

        public void CompleteTimer()
        {
            TimerHandler.tickEvent -= OnTick;

            this.active = false;
            this.haveCost = false;

            if (timerCompleteEvent != null)
            {
                timerCompleteEvent();
            }
        }

        /// <summary>
        /// Kill behaves exactly like CompleteTimer, so it also raises timerCompleteEvent.
        /// </summary>
        public void Kill()
        {
            CompleteTimer();
        }

        public string GetLog(string extra)
        {
            string retLog = extra + "Timer : " + this.timerID + "\n";

            retLog += extra + "Active : " + this.active + "\n";
            retLog += extra + "Seconds Remaining : " + this.secondsRemaining + "\n";
            retLog += extra + "cost To Skip : " + this.costToSkip + "\n";

            return retLog;
        }
	}
}
