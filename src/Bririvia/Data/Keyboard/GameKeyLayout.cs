/*
 * Extends KeyLayout with five free-form combo strings and carries them through each copy path:
 * binary serialization through the SerializationInfo constructor and GetObjectData, XML
 * serialization as attributes, and cloning through CloneMember. In GetObjectData and CloneMember
 * the combos are handled first, and then the base class handles its own members.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Input;

namespace Bririvia.Data.Keyboard
{
    [Serializable]
    public abstract class GameKeyLayout : KeyLayout
    {
        public GameKeyLayout()
        {
        }

        /// <summary>
        /// Reads the combos back under the same keys that GetObjectData writes;
        /// SerializationInfo.GetString throws when a key is absent, so those keys must stay stable
        /// for saved data to load.
        /// </summary>
        public GameKeyLayout(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Combo1 = info.GetString("Combo1");
            Combo2 = info.GetString("Combo2");
            Combo3 = info.GetString("Combo3");
            Combo4 = info.GetString("Combo4");
            Combo5 = info.GetString("Combo5");
        }

        /// <summary>
        /// Subclasses override this to name a controller enum type; the default of null means no
        /// type is given.
        /// </summary>
        public virtual Type GetGameControllerElementEnumType()
        {
            return null;
        }

        #region コンボ
        /// <summary>
        /// Each combo is stored as an XML attribute, so it stays a single string with no nested
        /// structure.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Combo1
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Combo2
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Combo3
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Combo4
        {
            get;
            set;
        }
        [System.Xml.Serialization.XmlAttribute]
        public virtual string Combo5
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// The clone must be a GameKeyLayout, or the cast throws InvalidCastException.
        /// </summary>
        protected override void CloneMember(KeyLayout clone)
        {
            var gameClone = ((GameKeyLayout)clone);
            gameClone.Combo1 = Combo1;
            gameClone.Combo2 = Combo2;
            gameClone.Combo3 = Combo3;
            gameClone.Combo4 = Combo4;
            gameClone.Combo5 = Combo5;
            base.CloneMember(clone);
        }

        /// <summary>
        /// Keys come from nameof, so they match the literal keys in the deserialization constructor
        /// only while the property names and those literals agree.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(Combo1), Combo1);
            info.AddValue(nameof(Combo2), Combo2);
            info.AddValue(nameof(Combo3), Combo3);
            info.AddValue(nameof(Combo4), Combo4);
            info.AddValue(nameof(Combo5), Combo5);
            base.GetObjectData(info, context);
        }
    }
}
