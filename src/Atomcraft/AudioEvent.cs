/*
 * Plain data record pairing an integer position with an audio cue type id.
 */
namespace Atomcraft {
	public class AudioEvent {
		public int PosX;
		public int PosY;
		public int AudioCueTypeId;
		public AudioEvent() { }
	}
}
