/*
 * Profile-customization response. It extends the base profile fields with brand and communication
 * choices, child records, contact-channel flags and a postal address. It also holds employment and
 * income codes, each paired with a list of selectable code/value options. Newtonsoft.Json fills
 * the whole graph, and the nested types here give the shape of each list entry or sub-object.
 * Interest comes from the Requests namespace.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Wallet.Models.Network.Requests;

namespace Wallet.Models.Network.Responses
{
    /// <summary>
    /// Inherits every ProfileResponse field, so one payload fills both the base and the extended
    /// properties.
    /// </summary>
    public class CustomizeProfileResponse : ProfileResponse
    {
        [JsonProperty("brandReferences")]
        public IList<Interest> BrandReferences { get; set; }

        [JsonProperty("communicationTypes")]
        public IList<Interest> CommunicationTypes { get; set; }

        [JsonProperty("childrenPersons")]
        public IList<ChildrenPerson> ChildrenPersons { get; set; }

        [JsonProperty("employmentStatusCode")]
        public string EmploymentStatusCode { get; set; }

        [JsonProperty("employmentStatusList")]
        public IList<ContentTypeValue> EmploymentStatusList { get; set; }

        [JsonProperty("monthlyIncomeLevelCode")]
        public string MonthlyIncomeLevelCode { get; set; }

        [JsonProperty("monthlyIncomeLevelCodeList")]
        public IList<ContentTypeValue> MonthlyIncomeLevelCodeList { get; set; }

        [JsonProperty("contactPreferences")]
        public ContactPreference ContactPreferences { get; set; }

        [JsonProperty("address")]
        public Address Address { get; set; }

        /// <summary>
        /// Salutations and AgeGroups have no JsonProperty attribute, so Newtonsoft.Json binds them
        /// by property name and matches case-insensitively.
        /// </summary>
        public IList<Salutation> Salutations { get; set; }

        public IList<Interest> AgeGroups { get; set; }
    }

    /// <summary>
    /// Its lowercase flags have no attributes and bind to JSON keys of the same names; a missing
    /// key leaves the flag false.
    /// </summary>
    public class ContactPreference
    {
        public bool call { get; set; }
        public bool email { get; set; }
        public bool mail { get; set; }
        public bool sms { get; set; }
    }

    public class Salutation
    {
        /// <summary>
        /// Code is read from the codeSystem key and DisplayText from typeCodeValue, so the C# names
        /// differ from the wire names.
        /// </summary>
        [JsonProperty("codeSystem")]
        public string Code { get; set; }

        [JsonProperty("typeCodeValue")]
        public string DisplayText { get; set; }
    }

    public class ContentTypeValue
    {
        /// <summary>
        /// This type's keys are PascalCase (TypeCode, TypeCodeValue), unlike the camelCase keys of
        /// its neighbours.
        /// </summary>
        [JsonProperty("TypeCode")]
        public string TypeCode { get; set; }

        [JsonProperty("TypeCodeValue")]
        public string TypeCodeValue { get; set; }
    }

    public class Address
    {
        [JsonProperty("address1")]
        public string Address1 { get; set; }

        [JsonProperty("address2")]
        public string Address2 { get; set; }

        [JsonProperty("unitNumber")]
        public string UnitNumber { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

    }
    public class ChildrenPerson
    {
        [JsonProperty("FirstName")]
        public string FirstName { get; set; }

        [JsonProperty("LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Nullable, so a JSON null for DOB deserializes without error and leaves null.
        /// </summary>
        [JsonProperty("DOB")]
        public System.DateTime? DOB { get; set; }
    }
}
