using System;
using System.Collections.Generic;
using UnityEngine;

namespace brivadex
{
	/// <summary>
	/// One frame of a frame animation: the sprite to show and for how long.
	/// </summary>
	[Serializable]
	public class CustomFrameAttributes
	{
		public string spriteName;
		public float frameTime = 0.1f;
	}

	/// <summary>
	/// Plays a list of sprite frames on the object's sprite, each for its own time. A looping
	/// animation waits loopDelay seconds on its idle frame between rounds.
	/// </summary>
	public class CustomFrameAnimation : MonoBehaviour
	{
		public string AnimName = "";
		public List<CustomFrameAttributes> Frames = new List<CustomFrameAttributes>();
		public bool loop = true;
		public float loopDelay;
		public int idleFrame;
		public int startFrame;
		public bool makePixelPerfect;

		private UISprite _sprite;
		private int _frame;
		private float _frameEnds;
		private bool _isDone;

		void OnEnable()
		{
			Reset();
		}

		/// <summary>
		/// Starts again from the start frame.
		/// </summary>
		public void Reset()
		{
			_frame = Frames.Count > 0 ? Mathf.Clamp(startFrame, 0, Frames.Count - 1) : 0;
			_frameEnds = Time.time + (Frames.Count > 0 ? Frames[_frame].frameTime : 0f);
			_isDone = false;
			ShowFrame();
		}

		public string GetCurrentSpriteName()
		{
			return Frames.Count > 0 ? Frames[_frame].spriteName : string.Empty;
		}

		void ShowFrame()
		{
			if (Frames.Count == 0) return;
			if (_sprite == null) _sprite = GetComponent<UISprite>();
			if (_sprite == null) return;

			_sprite.spriteName = Frames[_frame].spriteName;
			if (makePixelPerfect) _sprite.MakePixelPerfect();
		}

		void Update()
		{
			if (_isDone || Frames.Count == 0 || Time.time < _frameEnds) return;

			_frame++;
			float wait = 0f;
			if (_frame >= Frames.Count)
			{
				if (!loop)
				{
					_frame = Mathf.Clamp(idleFrame, 0, Frames.Count - 1);
					_isDone = true;
					ShowFrame();
					return;
				}
				_frame = 0;
				wait = loopDelay;
			}
			_frameEnds = Time.time + wait + Frames[_frame].frameTime;
			ShowFrame();
		}
	}

	/// <summary>
	/// Plays the sprites named namePrefix0, namePrefix1, ... at framesPerSecond; a round shows one
	/// second of frames, then a looping animation rests loopDelay seconds on its idle frame.
	/// </summary>
	public class CustomSpriteAnimation : MonoBehaviour
	{
		public string namePrefix = "";
		public int framesPerSecond = 10;
		public bool loop = true;
		public float loopDelay;
		public int idleFrame;
		public bool makePixelPerfect;

		private UISprite _sprite;
		private float _roundStart;

		void OnEnable()
		{
			_roundStart = Time.time;
		}

		void Update()
		{
			if (framesPerSecond <= 0) return;
			if (_sprite == null) _sprite = GetComponent<UISprite>();
			if (_sprite == null) return;

			float t = Time.time - _roundStart;
			int frame = idleFrame;
			if (t < 1f)
			{
				frame = Mathf.FloorToInt(t * framesPerSecond);
			}
			else if (loop && t >= 1f + loopDelay)
			{
				_roundStart = Time.time;
				frame = 0;
			}

			string spriteName = namePrefix + frame;
			if (_sprite.spriteName == spriteName) return;
			_sprite.spriteName = spriteName;
			if (makePixelPerfect) _sprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Scrolls a background sideways paramX units a second, wrapping around its own width.
	/// </summary>
	public class CustomBGScroller : MonoBehaviour
	{
		public float paramX;

		private float _startX;
		private float _offset;

		void Start()
		{
			_startX = transform.localPosition.x;
		}

		void Update()
		{
			UIWidget widget = GetComponent<UIWidget>();
			float width = widget != null && widget.width > 0 ? widget.width : 1000f;

			_offset = Mathf.Repeat(_offset + paramX * Time.deltaTime, width);
			Vector3 pos = transform.localPosition;
			pos.x = _startX + _offset - (paramX < 0f ? width : 0f);
			transform.localPosition = pos;
		}
	}
}
