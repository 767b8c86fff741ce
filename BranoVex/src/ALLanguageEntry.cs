using System;

namespace BranoVex
{
    /// <summary>
    /// Entry in the JSON file for one supported language. 
    /// Contains the current value and/or draft to be considered for translation.
    /// </summary>
    [Serializable]
    internal class ALLanguageEntry
    {
        string key;
        string value;
        string draft;

        /// <summary>
        /// Key is fixed after construction; value and draft can be changed.
        /// </summary>
        internal ALLanguageEntry (string key, string value, string draft)
        {
            this.key = key;
            this.value = value;
            this.draft = draft;
        }

        internal string Key {
			get{ 
				return this.key; 
			}
        }

        internal string Value {
			get {
				return this.value;
			} 
			set{
				this.value = value;
			}
        }

        internal string Draft {
			get { 
				return this.draft;
			} 
			set{
				this.draft = value;
			}
        }
    }
}
