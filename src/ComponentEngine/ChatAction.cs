/*
 * Chat action that holds an arbitrary message object and a keep time. Its metainfo respects only
 * other chat actions, and Start copies the acting unit into unit.
 */
namespace ComponentEngine
{
	public class ChatAction : ActionBase
    {
		public object msg;
        public int iKeepTime;
        public DomeUnitCore unit;

		public ChatAction()
		{
			metainfo.base_type = ActionEnum.kActionChat;
			metainfo.respect_affairs = 0;
			metainfo.respect_actions = ActionEnum.kActionChat;
			metainfo.squeeze_actions = 0;
		}

        /// <summary>
        /// Called after construction to set the payload; the keep time is only stored here.
        /// </summary>
        public void Init(object msg, int keep_time)
        {
			this.msg = msg;
            iKeepTime = keep_time;
        }

        public override void Start(DomeSceneCore scene, uint now)
        {
            unit = actor;
        }
    }
}
