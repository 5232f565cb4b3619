// Stand-in for uniSWF's MovieClipPlayer (pumpkin.swf): a clip's timeline. The art is missing, so every timeline is
// blank: 100 frames, one per rendered frame while playing. Labels are unknown, so a label stands for the last frame.
using System;
using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;

namespace pumpkin.swf
{
	/// <summary>
	/// A sprite with a timeline: a playhead that goes to frames or labels, plays and stops, and scripts run on the way.
	/// </summary>
	public class MovieClipPlayer : Sprite
	{
		/// <summary>
		/// A frame script: gets a CEvent whose currentTarget is the clip.
		/// </summary>
		public delegate void FrameCallback(CEvent e);

		/// <summary>
		/// Length of the blank timeline.
		/// </summary>
		public const int BlankTimelineFrames = 100;

		protected int frame = 1;
		protected string label;
		protected bool playing;
		protected Dictionary<int, FrameCallback> frameScripts = new Dictionary<int, FrameCallback>();
		protected Dictionary<string, FrameCallback> labelScripts = new Dictionary<string, FrameCallback>();

		/// <summary>
		/// The playhead's frame, from 1.
		/// </summary>
		public int currentFrame
		{
			get { return frame; }
		}

		/// <summary>
		/// The label last gone to; empty before any and after going to a frame number (callers compare it unchecked).
		/// </summary>
		public string currentLabel
		{
			get { return label ?? string.Empty; }
		}

		public int totalFrames
		{
			get { return BlankTimelineFrames; }
		}

		public bool isPlaying
		{
			get { return playing; }
		}

		/// <summary>
		/// Moves the playhead to a frame number (clamped to the timeline) or a label (the last frame) and stops.
		/// </summary>
		public void gotoAndStop(object frameOrLabel)
		{
			GoTo(frameOrLabel);
			playing = false;
		}

		/// <summary>
		/// Moves the playhead to a frame number (clamped to the timeline) or a label (the last frame) and plays on.
		/// </summary>
		public void gotoAndPlay(object frameOrLabel)
		{
			GoTo(frameOrLabel);
			playing = true;
		}

		public void play()
		{
			playing = true;
		}

		public void stop()
		{
			playing = false;
		}

		/// <summary>
		/// Sets the script at a frame number or a label, replacing the one there; null removes it.
		/// </summary>
		public bool addFrameScript(object frameOrLabel, FrameCallback callback)
		{
			string at = frameOrLabel as string;
			if (at != null)
			{
				if (callback == null)
				{
					labelScripts.Remove(at);
				}
				else
				{
					labelScripts[at] = callback;
				}
			}
			else
			{
				int number = Convert.ToInt32(frameOrLabel);
				if (callback == null)
				{
					frameScripts.Remove(number);
				}
				else
				{
					frameScripts[number] = callback;
				}
			}
			return true;
		}

		protected void GoTo(object frameOrLabel)
		{
			string to = frameOrLabel as string;
			if (to != null)
			{
				frame = BlankTimelineFrames;
				label = to;
			}
			else
			{
				frame = Math.Max(1, Math.Min(BlankTimelineFrames, Convert.ToInt32(frameOrLabel)));
				label = null;
			}
		}

		/// <summary>
		/// One rendered frame: a playing clip moves on one frame and runs the script of the frame it reaches; on
		/// the last frame it stops and runs its label scripts.
		/// </summary>
		internal void AdvanceFrame()
		{
			if (!playing)
			{
				return;
			}
			if (frame < BlankTimelineFrames)
			{
				frame++;
				FrameCallback script;
				if (frameScripts.TryGetValue(frame, out script))
				{
					script(ScriptEvent(frame.ToString()));
				}
			}
			if (playing && frame == BlankTimelineFrames)
			{
				playing = false;
				// A script may add, replace or remove scripts: each label is looked up again just before its turn.
				foreach (string at in new List<string>(labelScripts.Keys))
				{
					FrameCallback script;
					if (labelScripts.TryGetValue(at, out script))
					{
						script(ScriptEvent(at));
					}
				}
			}
		}

		/// <summary>
		/// The event a frame script gets: its type is the frame or label the script sits at.
		/// </summary>
		protected CEvent ScriptEvent(string at)
		{
			CEvent e = new CEvent(at);
			e.target = this;
			e.currentTarget = this;
			return e;
		}
	}
}
