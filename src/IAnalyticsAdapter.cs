/*
 * Base analytics adapter whose virtual methods do nothing except store the error-tracking flag.
 * The constructor calls the virtual Init, so a subclass override runs before that subclass's
 * constructor body.
 */
using System.Collections.Generic;
using UnityEngine;

public class IAnalyticsAdapter
{
		public IAnalyticsAdapter ()
		{
				Init ();
		}

		protected bool errorTracking;

		public virtual void Init ()
		{

		}

		public virtual void SetErrorTracking (bool enable)
		{
				errorTracking = enable;
		}

		public virtual void TrackEvent (eEvent e, bool timed = false)
		{
		}

		public virtual void TrackEvent (eEvent e, Dictionary <string, string> par, bool timed = false)
		{
		}

		public virtual void TrackEvent (eEvent e, double valuetosum)
		{
		}


		public virtual void PageView (ePageView p)
		{
		}
}
