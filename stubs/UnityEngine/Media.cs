// Stand-in for the Unity engine's audio, camera, 2D physics and textures: audio clips hold samples
// and sources keep time without a sound, the camera maps points orthographically, circle colliders
// overlap, textures read a PNG's size. Nothing is played or drawn.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		float[] data;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return (float)samples / frequency; } }

		// lengthSamples counts samples per channel; the data interleaves the channels.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		public bool SetData(float[] values, int offsetSamples)
		{
			Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
			return true;
		}

		public bool GetData(float[] values, int offsetSamples)
		{
			Array.Copy(data, offsetSamples * channels, values, 0, Math.Min(values.Length, data.Length - offsetSamples * channels));
			return true;
		}
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, maxDistance = 500f, time;
		public bool loop, mute, playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying { get; private set; }

		// Plays from the current time, so Play after Pause resumes; without a clip nothing plays.
		public void Play()
		{
			if (clip == null)
				return;
			if (time >= clip.length)
				time = 0f;
			isPlaying = true;
		}

		public void Pause() { isPlaying = false; }

		public void Stop()
		{
			isPlaying = false;
			time = 0f;
		}

		// Time runs with the unscaled frame time; the clip's end stops it unless it loops.
		internal void Advance(float seconds)
		{
			if (!isPlaying || clip == null)
				return;
			time += seconds;
			if (time >= clip.length) {
				if (loop) {
					time %= clip.length;
				} else {
					Stop();
				}
			}
		}
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = position - transform.position;
			float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
			return new Vector3((p.x / halfWidth + 1f) / 2f * Screen.width, (p.y / halfHeight + 1f) / 2f * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
			return transform.position + new Vector3((position.x / Screen.width * 2f - 1f) * halfWidth, (position.y / Screen.height * 2f - 1f) * halfHeight, position.z);
		}
	}

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public static class Physics2D
	{
		// The active circle colliders whose world circle overlaps the given one, up to the array's
		// length.
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results)
		{
			int count = 0;
			foreach (GameObject g in EngineHost.objects)
				if (g.activeInHierarchy && count < results.Length && g.GetComponent<CircleCollider2D>() is CircleCollider2D c) {
					Vector3 s = c.transform.lossyScale, p = c.transform.position;
					float r = c.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
					if (new Vector3(p.x - point.x, p.y - point.y, 0f).magnitude < radius + r)
						results[count++] = c;
				}
			return count;
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		// Takes the size from a PNG's header; false for anything else.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}
}
