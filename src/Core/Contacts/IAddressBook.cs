using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core.Contacts
{
    /// <summary>
    /// Represents a phone address book.
    /// </summary>
    public interface IAddressBook : IEnumerable<IContact>
    {
        /// <summary>
        /// Gets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="SingleContactsSupported"/> is supported.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if single contacts are supported; otherwise, <c>false</c>.
        /// </value>
        bool SingleContactsSupported { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="AggregateContactsSupported"/> is supported.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if aggregate contacts are supported; otherwise, <c>false</c>.
        /// </value>
        bool AggregateContactsSupported { get; }

        /// <summary>
        /// Gets a value indicating whether contact aggregation is preferred. This is just a hint and does not guarentee that a backend implementaiton will aggregate contacts.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if contacts aggregation is prefered; otherwise, <c>false</c>.
        /// </value>
        bool PreferContactAggregation { get; }

        /// <summary>
        /// Gets a value indicating whether <see cref="Load(string)"/> operations supported.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if load operations are supported; otherwise, <c>false</c>.
        /// </value>
        bool LoadSupported { get; }

        /// <summary>
        /// Loads a contact referenced by the specified <paramref name="id"/>
        /// </summary>
        /// <param name="id">The identifier of the contact.</param>
        /// <returns></returns>
        IContact Load(string id);
    }
}
