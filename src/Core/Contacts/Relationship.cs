/*
 * Pairs a name with a RelationshipType, with no other data or behavior.
 */
using System;
using ZalveTo.Recruitment.Core.Contacts;

namespace ZalveTo.Recruitment.Core.Contacts
{
    public class Relationship
    {
        public string Name { get; set; }
        public RelationshipType Type { get; set; }
    }
}
