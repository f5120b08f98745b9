/*
 * Keeps one font on a UIFontFormatter matched to the current language, loading fonts from
 * Resources only when first needed and unloading the rest. Awake keeps the first instance and
 * applies the font for LSUIHandler's language. SetFont looks up a FontData entry by language name;
 * on a match with a different font it assigns it and notifies listeners, and with no match it
 * falls back to the "_default" entry and notifies only if the font changed. It then unloads every
 * cached font except the one in use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FontManager : MonoBehaviour
{
    [Serializable]
    private class FontData
    {
        /// <summary>
        /// Cached after the first Resources.Load of fontPath; stays null until font is first read.
        /// </summary>
        private Font _font = null;

        public string languageName = string.Empty;
        public string fontPath = string.Empty;

        public Font font
        {
            get
            {
                if (_font == null)
                {
                    _font = Resources.Load<Font>(fontPath);
                }

                return _font;
            }
        }

        /// <summary>
        /// Unloads the cached font unless it is the font now in use; a null useFont means nothing
        /// is in use, so the font is unloaded.
        /// </summary>
        public void Unload(Font useFont)
        {
            if (_font == null)
            {
                return;
            }

            if (useFont == null)
            {
                Resources.UnloadAsset(_font);
            }
            else if(useFont != _font)
            {
                Resources.UnloadAsset(_font);
            }
        }
    }

    /// <summary>
    /// Name of the entry whose font is used when no entry matches the requested language.
    /// </summary>
    private const string DefaultLanguageName = "_default";

    private static FontManager _inst = null;

    [SerializeField] private UIFontFormatter _fontFormatter = null;
    [SerializeField] private List<FontData> _datas = new List<FontData>();

    private Action<Font> _onChangedFont = null;

    public static FontManager inst
    {
        get { return _inst; }
    }

    private void Awake()
    {
        useGUILayout = false;

        if (_inst == null)
        {
            _inst = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        // Applies the current language's font right away, so LSUIHandler.Inst must already exist
        // when this Awake runs.
        SetFont(LSUIHandler.Inst.language.GetLanguageType());
    }

    public void AddOnChangedFont(Action<Font> onChangedFont)
    {
        if (onChangedFont == null)
        {
            return;
        }

        _onChangedFont += onChangedFont;
    }

    public void RemoveOnChangedFont(Action<Font> onChangedFont)
    {
        if (onChangedFont == null)
        {
            return;
        }

        _onChangedFont -= onChangedFont;
    }

    public Font GetCurrentFont()
    {
        return _fontFormatter.font;
    }

    public void SetFont(string language)
    {
        Font targetFont = FindFont(language);

        if (targetFont != null)
        {
            // Returns before UnloadUnusedFont, so an unchanged font skips the unload pass.
            if (_fontFormatter.font == targetFont)
            {
                return;
            }

            _fontFormatter.font = targetFont;

            if (_onChangedFont != null)
            {
                _onChangedFont(_fontFormatter.font);
            }
        }
        else
        {
            Font previousFont = _fontFormatter.font;

            // If there is no _default entry either, the formatter font becomes null.
            SetDefaultFont();

            if (_fontFormatter.font != previousFont && _onChangedFont != null)
            {
                _onChangedFont(_fontFormatter.font);
            }
        }

        UnloadUnusedFont();
    }

    private void SetDefaultFont()
    {
        _fontFormatter.font = FindFont(DefaultLanguageName);
    }

    private Font FindFont(string language)
    {
        for (int i = 0; i < _datas.Count; i++)
        {
            // Exact, case-sensitive match, and the first matching entry wins.
            if (_datas[i].languageName.Equals(language))
            {
                return _datas[i].font;
            }
        }

        return null;
    }

    private void UnloadUnusedFont()
    {
        for (int i = 0; i < _datas.Count; i++)
        {
            _datas[i].Unload(_fontFormatter.font);
        }
    }
}
