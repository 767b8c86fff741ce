using System;

namespace BranoVex
{
    /// <summary>
    /// Data structure containing all information about the app globally.
    /// </summary>
    [Serializable]
    internal class ALAppInfo
    {
        /// <summary>
        /// API secret.
        /// </summary>
        /// <remarks>Do not modify this variable!</remarks>
        public string apiSecret;
        /// <summary>
        /// The application identifier used for localization calls.
        /// </summary>
        /// <remarks>Do not modify this variable!</remarks>
        public string _id;
        /// <summary>
        /// The base language.
        /// </summary>
        /// <remarks>For the localization API call to be succesful this language must be the value
        /// of each and every key used!</remarks>
        public string baseLanguage;
        /// <summary>
        /// The app version. Used to check for updated language files during the call of
        /// <see cref="Zallezo.LocalizationStart ()"/>
        /// </summary>
        /// <remarks>Do not modify this variable!</remarks>
        public int __v = -1;
        /// <summary>
        /// Defines wheteher untranslated language keys should be sent to Zallezo.
        /// </summary>
        /// <remarks>Do not modify this variable!</remarks>
        public bool collectMissingEnabled;
        /// <summary>
        /// Defines whether the app supports using the Zallezo draft mode.
        /// </summary>
        /// <remarks>Do not modify this variable!</remarks>
        public bool draftModeEnabled;
        string chosenLanguage;
        /// <summary>
        /// -1 marks "never set".
        /// </summary>
        long lastMAU = -1;
        /// <summary>
        /// Starts true until a successful localize call changes it.
        /// </summary>
        bool firstSuccesfulLocalizeCall = true;
        bool draftModeActive = false;

        public ALAppInfo ()
        {
        }

        public string ApiSecret {
            get {
                return this.apiSecret;
            }
            set {
                this.apiSecret = value;
            }
        }

        public string AppId {
            get {
                return this._id;
            }
            set {
                this._id = value;
            }
        }

        public string BaseLanguage {
            get {
                return this.baseLanguage;
            }
            set {
                this.baseLanguage = value;
            }
        }

        public int AppVersion {
            get {
                return this.__v;
            }
            set {
                this.__v = value;
            }
        }

        public bool CollectMissingEnabled {
            get {
                return this.collectMissingEnabled;
            }
            set {
                this.collectMissingEnabled = value;
            }
        }

        public bool DraftModeEnabled {
            get {
                return this.draftModeEnabled;
            }
            set {
                this.draftModeEnabled = value;
            }
        }

        public string ChosenLanguage {
            get {
                return this.chosenLanguage;
            }
            set {
                this.chosenLanguage = value;
            }
        }

        public long LastMAU {
            get {
                return this.lastMAU;
            }
            set {
                this.lastMAU = value;
            }
        }

        public bool FirstSuccesfulLocalizeCall {
            get {
                return this.firstSuccesfulLocalizeCall;
            }
            set {
                this.firstSuccesfulLocalizeCall = value;
            }
        }

        /// <summary>
        /// Only reported as active while draftModeEnabled is also true; setting it alone has no
        /// effect when drafts are disabled.
        /// </summary>
        public bool DraftModeActive {
            get {
                return this.DraftModeEnabled && this.draftModeActive;
            }
            set {
                this.draftModeActive = value;
            }
        }

        /// <summary>
        /// The output includes apiSecret in clear text.
        /// </summary>
        public override string ToString ()
        {
            string debug = "AppInfo" + 
                Environment.NewLine +
                "apiSecret : " +
                this.apiSecret +
                Environment.NewLine +
                "_id : " +
                this._id +
                Environment.NewLine +
                "baseLanguage : " +
                this.baseLanguage +
                Environment.NewLine +
                "appVersion : " +
                this.__v +
                Environment.NewLine +
                "collectMissingEnabled : " +
                this.collectMissingEnabled +
                Environment.NewLine +
                "draftModeEnabled : " +
                this.draftModeEnabled +
                Environment.NewLine +
                "chosenLanguage : " +
                this.chosenLanguage +
                Environment.NewLine +
                "lastMAU : " +
                this.lastMAU +
                Environment.NewLine +
                "firstSuccesfulLocalizeCall : " +
                this.firstSuccesfulLocalizeCall +
                Environment.NewLine +
                "draftModeActive : " +
                this.draftModeActive;
            return debug;
        }
    }
}
