// Stand-in for LWF (the Flash-animation player for Unity): the data, movie and event types the game
// names. Nothing is drawn. There is no animation file to read, so a loaded movie is a timeline of
// the events the game has registered: once it plays, each registered event fires in the order it
// was registered, one every EventFrames frames of the movie's frame rate, then "end". A handler may
// stop the movie or send it back to frame 0; still playing after "end", it starts over (as a Flash
// movie loops).
using System;
using System.Collections.Generic;

namespace LWF
{
	public class Format
	{
		public class Texture
		{
			public string filename;
		}
	}

	public class Data
	{
		public Format.Texture[] textures = new Format.Texture[0];
	}

	public class Button
	{
	}

	public class LWF
	{
		readonly List<KeyValuePair<string, Action<Movie, Button>>> _handlers = new List<KeyValuePair<string, Action<Movie, Button>>>();
		int _frameRate = 60;

		internal LWF(string name)
		{
			this.name = name;
			rootMovie = new Movie(this);
		}

		public string name { get; private set; }
		public Movie rootMovie { get; private set; }

		public void SetFrameRate(int frameRate)
		{
			if (frameRate > 0)
				_frameRate = frameRate;
		}

		public void Render()
		{
		}

		internal void AddEventHandler(string eventName, Action<Movie, Button> handler)
		{
			_handlers.Add(new KeyValuePair<string, Action<Movie, Button>>(eventName, handler));
		}

		internal void Exec(float tick)
		{
			rootMovie.Advance(tick * _frameRate);
		}

		// The events in timeline order: each registered name once, "end" last.
		internal List<string> Timeline()
		{
			var names = new List<string>();
			foreach (var h in _handlers)
				if (h.Key != "end" && !names.Contains(h.Key))
					names.Add(h.Key);
			names.Add("end");
			return names;
		}

		internal void Dispatch(string eventName, Movie movie)
		{
			foreach (var h in _handlers.ToArray())
				if (h.Key == eventName)
					h.Value(movie, null);
		}
	}

	public class Movie
	{
		internal const int EventFrames = 10;

		readonly LWF _lwf;
		float _frame;
		int _fired;
		int _pass;

		internal Movie(LWF lwf)
		{
			_lwf = lwf;
		}

		public bool playing { get; private set; }

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		// Frame 0 starts the timeline over; the stand-in has no frames of its own, so a jump to a
		// later frame goes on with the events still to come.
		public void GotoAndPlay(int frameNo)
		{
			if (frameNo <= 0)
				Rewind();
			playing = true;
		}

		void Rewind()
		{
			_frame = 0f;
			_fired = 0;
			_pass++;
		}

		internal void Advance(float frames)
		{
			if (!playing)
				return;
			_frame += frames;
			int pass = _pass;
			while (playing && pass == _pass)
			{
				List<string> timeline = _lwf.Timeline();
				if (_fired >= timeline.Count)
				{
					float left = _frame - _fired * EventFrames;
					Rewind();
					_frame = left;
					pass = _pass;
					continue;
				}
				if (_frame < (_fired + 1) * EventFrames)
					break;
				_lwf.Dispatch(timeline[_fired++], this);
			}
		}
	}
}
