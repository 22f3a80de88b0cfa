// Stand-in for TextMesh Pro (TMPro): text components holding their text and colours; textInfo is computed from the text.
using UnityEngine;

namespace TMPro
{
    public struct TMP_CharacterInfo
    {
        public char character;
        public short lineNumber;
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public TMP_CharacterInfo[] characterInfo;
    }

    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] string m_text = "";
        [SerializeField] Color m_color = Color.white;
        [SerializeField] Color32 m_faceColor = new Color32(255, 255, 255, 255);
        [SerializeField] Color32 m_outlineColor = new Color32(0, 0, 0, 255);
        [SerializeField] bool m_isOverlay;
        [SerializeField] int m_maxVisibleCharacters = 99999;
        TMP_TextInfo mInfo;
        string mInfoText;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public Color color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        public Color32 faceColor
        {
            get { return m_faceColor; }
            set { m_faceColor = value; }
        }

        public Color32 outlineColor
        {
            get { return m_outlineColor; }
            set { m_outlineColor = value; }
        }

        public bool isOverlay
        {
            get { return m_isOverlay; }
            set { m_isOverlay = value; }
        }

        public int maxVisibleCharacters
        {
            get { return m_maxVisibleCharacters; }
            set { m_maxVisibleCharacters = value; }
        }

        // One entry per character; a '\n' already counts towards its own line number.
        public TMP_TextInfo textInfo
        {
            get
            {
                string s = m_text ?? "";
                // This is computed from the raw text whenever a different string instance is set,
                // so rich-text tags count as characters here, unlike TMP, which fills textInfo
                // during mesh generation and leaves tags out.
                if (mInfo == null || !ReferenceEquals(mInfoText, s))
                {
                    mInfo = new TMP_TextInfo { characterCount = s.Length, characterInfo = new TMP_CharacterInfo[s.Length] };
                    short line = 0;
                    for (int i = 0; i < s.Length; i++)
                    {
                        if (s[i] == '\n')
                        {
                            line++;
                        }
                        mInfo.characterInfo[i] = new TMP_CharacterInfo { character = s[i], lineNumber = line };
                    }
                    mInfoText = s;
                }
                return mInfo;
            }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
