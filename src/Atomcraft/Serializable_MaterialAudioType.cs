/*
 * Serializable holder of audio cue type names: one big loop, one small loop and a list of single
 * cues.
 */
using System.Collections.Generic;
using MessagePack;

namespace Atomcraft
{
    [System.Serializable]
    public class Serializable_MaterialAudioType
    {
        public string LoopBigAudioCueTypeName;
        public string LoopSmallAudioCueTypeName;
        public List<string> SingleAudioCueTypeNames;

        public Serializable_MaterialAudioType(){}
    }
}
