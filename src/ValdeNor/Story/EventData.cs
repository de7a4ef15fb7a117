/*
 * Builds story event data from the event list response. StoryEventData holds one EventData per
 * event. Each EventData copies the event's ID, title, type and playing flag, and makes one
 * StoryScenario per entry in its StoryEventList. Finalizers clear the array slots and references.
 */
using UnityEngine;


namespace ValdeNor.Story
{
	public class EventData
	{
		public EventData(VELBEVEX.Network.StoryEventList.ResponseBody.BasicData.EventData data)
		{
            EventID = data.EventId;
            EventTitle = data.EventTitle;
            // The raw integer from the response is cast to EventType without a range check.
            this.EventType = (EventType)data.EventType;
            IsPlayingEvent = data.IsPlayingEvent;
            // StoryEventList is read without a null check, and an empty list gives a zero-length
            // array. This differs from StoryEventData, which uses null for no events.
            EventScenarios = new StoryScenario[data.StoryEventList.Length];
            for (int i = 0; i < data.StoryEventList.Length; ++i)
            {
                EventScenarios[i] = new StoryScenario(data.StoryEventList[i]);
            }
        }

        #region プロパティ
        public int EventID { get; set; }
        public string EventTitle { get; set; }
        public EventType EventType { get; set; }
        public bool IsPlayingEvent { get; set; }
        public StoryScenario[] EventScenarios { get; set; }
        #endregion

        ~EventData()
        {
            if (EventScenarios != null)
            {
                for (int i = 0; i < EventScenarios.Length; ++i)
                {
                    EventScenarios[i] = null;
                }
            }
            EventScenarios = null;
        }
    }

    /// <summary>ストーリーイベント情報</summary>
    public class StoryEventData
    {
        #region プロパティ
        public EventData[] EventData { get; set; }
        #endregion

        public StoryEventData( VELBEVEX.Network.StoryEventList.ResponseBody.BasicData data )
		{
            // EventData stays null, not empty, when EventList is null or empty.
            this.EventData = (data.EventList != null && data.EventList.Length > 0) ? new EventData[data.EventList.Length] : null;
            if (data.EventList != null && data.EventList.Length > 0)
            {
                for(int i = 0; i < data.EventList.Length; ++i)
                {
                    this.EventData[i] = new EventData(data.EventList[i]);
                }
            }
		}

        ~StoryEventData()
        {
            var evntDatas = EventData;
            if (evntDatas != null)
            {
                for (int i = 0; i < evntDatas.Length; ++i)
                {
                    evntDatas[i] = null;
                }
            }
            this.EventData = null;
        }
    }
}
