/*
 * Base type for user-triggerable actions, each identified by an id and a type string and carrying
 * a display name.
 */
using System;
using System.Threading.Tasks;
using ComponentModel = System.ComponentModel;

namespace Telvonex.GardeDex.CustomActions
{
    [ComponentModel.Localizable(false)]
    public class CustomAction : ICustomAction
    {
        public CustomAction(string id, string type, string displayName)
        {
            Id = id;
            Type = type;
            DisplayName = displayName;
        }

        public string Id { get; private set; }

        public string Type { get; private set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// Equality uses only Id and Type, so actions that differ only in display name are equal;
        /// the cast also accepts subclass instances.
        /// </summary>
        public override bool Equals(object obj)
        {
            var action = obj as CustomAction;
            return action != null &&
                   Id == action.Id &&
                   Type == action.Type;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal actions get equal hashes in
        /// dictionaries and sets.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 430596813;
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Type);
            return hashCode;
        }

        /// <summary>
        /// Throws NotSupportedException unless a subclass overrides it.
        /// </summary>
        public virtual Task TriggerAsync()
        {
            throw new NotSupportedException();
        }
    }
}
