/*
 * Keeps a shared registry of form descriptors, each pairing a window size and title with a name
 * and a UserControl instance. Init fills the registry, adding the four NextObject-based forms only
 * when an object is supplied. InitControl then finds a registered descriptor by name, builds a
 * fresh control of the matching type, stores it on that descriptor and returns it. Init must run
 * before InitControl so that the name can be found.
 */
using Zenvelia.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Zenvelia.Forms
{
    public class Wrapper
    {
        /// <summary>
        /// Static and shared by all callers; Init replaces it with a new list rather than clearing
        /// it.
        /// </summary>
        public static List<Wrapper> WrapperList = new List<Wrapper>();
        
        public static Wrapper InitControl(string name = null, NextObject no = null)
        {
            if (!string.IsNullOrEmpty(name))
            {
                UserControl uc;
                // The match on InternalName is exact and case-sensitive, so a name must be
                // registered by Init, with that casing, to be found.
                var existingWrapper = WrapperList?.FirstOrDefault(x => x.InternalName == name);
                // The type name is built from the namespace plus the given name, matched ignoring
                // case; passing true for throwOnError makes an unknown name throw instead of
                // returning null.
                var type = Type.GetType($"Zenvelia.Forms.{name}", true, true);
                // UsesObject picks the constructor, so forms registered with true receive the
                // NextObject and the others get the parameterless one.
                if (existingWrapper.UsesObject)
                    existingWrapper.UCview = (UserControl)Activator.CreateInstance(type, no);
                else
                    existingWrapper.UCview = (UserControl)Activator.CreateInstance(type);
                // Returns the registered descriptor itself, so its previous UCview is overwritten
                // for every holder of it.
                return existingWrapper;
            }
            else return null;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public Wrapper() { }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="w">Width</param>
        /// <param name="h">Height</param>
        /// <param name="t">Title</param>
        /// <param name="i">Internal name</param>
        /// <param name="uo">Uses object</param>
        /// <param name="uc">User control</param>
        public Wrapper(int w, int h, string t, string i, bool uo, UserControl uc)
        {
            Width = w;
            Height = h;
            Title = t;
            InternalName = i;
            UsesObject = uo;
            UCview = uc;
        }
        /// <summary>
        /// Window width
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// Window height
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// Window title
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Control internal name
        /// </summary>
        public string InternalName { get; set; }
        /// <summary>
        /// Whether wrapper uses object
        /// </summary>
        private bool UsesObject { get; set; }
        /// <summary>
        /// The current control instance, replaced by each InitControl call for this name.
        /// </summary>
        public UserControl UCview { get; set; }
        public static void Init(NextObject no = null)
        {
            // For forms that don't require any data to work
            WrapperList = new List<Wrapper>
            {
                new Wrapper(450, 100, Language.Translations.titleSettings, "Settings", false, new Settings()),
                new Wrapper(350, 250, Language.Translations.titleSetup, "Setup", false, new Setup()),
                new Wrapper(500, 700, Language.Translations.titleAdvanced, "SettingsAdvanced", false, new SettingsAdvanced()),
                new Wrapper(400, 400, "Zenvelia Outlook", "FreeEdition", false, new FreeEdition())
            };

            // For forms that use the NextObject class

            if (no != null)
            {
                // Each of these forms is built with the NextObject passed to Init; InitControl
                // later rebuilds them with whatever object it is given.
                WrapperList.Add(new Wrapper(350, 200, Language.Translations.titleSF, "ShareFolder", true, new ShareFolder(no)));
                WrapperList.Add(new Wrapper(400, 380, Language.Translations.titleFU, "FileUpload", true, new FileUpload(no)));
                WrapperList.Add(new Wrapper(350, 200, Language.Translations.titlePassword, "Password", true, new Password(no)));
                WrapperList.Add(new Wrapper(350, 220, Language.Translations.titleExpDate, "ExpirationDate", true, new ExpirationDate(no)));
            }
        }
    }
}
