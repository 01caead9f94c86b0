// Front stand-in: clients' phones, e-mails, addresses and card numbers, the checks on them, and the client search.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class Address
    {
        public Guid StreetId;
        public Guid? RegionId;
        public string House;
        public string Building;
        public string Flat;
        public string Entrance;
        public string Floor;
        public string Doorphone;
        public string AdditionalInfo;
        public string Index;
    }

    [Serializable]
    public sealed class Region
    {
        public Guid Id;
        public string Name;
    }

    public sealed partial class Restaurant
    {
        public List<Region> Regions { get; } = new List<Region>();

        public Client TryGetClient(Guid clientId)
        {
            return State.Clients.TryGetValue(clientId, out var client) ? client : null;
        }

        private static void SetPhones(Client client, IEnumerable<ClientPhone> phones)
        {
            var list = (phones ?? new ClientPhone[0]).ToList();
            if (list.Any(phone => phone == null))
                throw new ArgumentNullException(nameof(phones));
            foreach (var phone in list)
                if (NormalizePhone(phone.Value) == null)
                    throw new ArgumentOutOfRangeException(nameof(phones), "Not a phone number: " + phone.Value);
            if (list.Count > 0)
                Fault.Check(list.Count(phone => phone.IsMain) == 1, "A client has one main phone.");
            client.Phones = list.Select(phone => new ClientPhone { Value = phone.Value, IsMain = phone.IsMain }).ToList();
        }

        /// <summary>Null or empty removes the card number; a blank one, or one another client has, is refused.</summary>
        public void SetCardNumber(Client client, string cardNumber)
        {
            if (string.IsNullOrEmpty(cardNumber))
            {
                client.CardNumber = null;
                return;
            }
            if (cardNumber.Trim().Length == 0)
                throw new InvalidOperationException("A card number is not blank.");
            if (State.Clients.Values.Any(other => other.Id != client.Id && other.CardNumber == cardNumber))
                throw new InvalidOperationException("Another client has this card number.");
            client.CardNumber = cardNumber;
        }

        public void ChangeClient(User user, Guid? clientId, Action<Client> change)
        {
            if (clientId == null)
                throw new ArgumentNullException("client");
            change(Client(clientId.Value));
        }

        public void SetEmails(Client client, IList<string> emails)
        {
            client.Emails = (emails ?? new string[0]).ToList();
        }

        public void SetAddresses(Client client, IList<Address> addresses, int defaultIndex)
        {
            var list = (addresses ?? new Address[0]).ToList();
            list.ForEach(CheckAddress);
            if (list.Count > 0 && (defaultIndex < 0 || defaultIndex >= list.Count))
                throw new ArgumentOutOfRangeException(nameof(defaultIndex));
            client.Addresses = list;
            client.DefaultAddressIndex = defaultIndex;
        }

        /// <summary>A known street (Guid.Empty is out of range), a known region or none, a house that is not blank.</summary>
        public void CheckAddress(Address address)
        {
            if (address == null)
                throw new ArgumentNullException(nameof(address));
            CheckId(address.StreetId, "address.StreetId");
            if (State.Streets.All(street => street.Id != address.StreetId))
                throw new Fault(FaultKind.EntityNotFound, "No such street.");
            if (address.RegionId != null && Regions.All(region => region.Id != address.RegionId))
                throw new Fault(FaultKind.EntityNotFound, "No such region.");
            if (string.IsNullOrWhiteSpace(address.House))
                throw new ArgumentOutOfRangeException("address.House", "An address has a house.");
        }

        /// <summary>
        /// The digits of a phone number written with +, brackets, dashes and spaces, with a leading 8 read as 7; null when
        /// the value is no phone number (no or too many digits, other characters).
        /// </summary>
        public static string NormalizePhone(string value)
        {
            if (value == null || value.Any(c => !char.IsDigit(c) && "+()- ".IndexOf(c) < 0))
                return null;
            var digits = new string(value.Where(char.IsDigit).ToArray());
            if (digits.Length < 10 || digits.Length > 15)
                return null;
            return digits[0] == '8' ? "7" + digits.Substring(1) : digits;
        }

        public Client FindClientByPhone(string phone)
        {
            var normalized = NormalizePhone(phone);
            if (normalized == null)
                return null;
            return State.Clients.Values.FirstOrDefault(client => client.Phones.Any(p => NormalizePhone(p.Value) == normalized));
        }

        /// <summary>
        /// Clients for whom every word of the query matches a word of one of the chosen fields: equals it (exact) or begins
        /// it (otherwise), ignoring case. Words are split at spaces and punctuation; a word of digits and phone signs is also
        /// compared with the client's phones as a phone number.
        /// </summary>
        public List<Client> SearchClients(string query, SearchKind kind, bool byName, bool byCard, bool byPhone, bool byAddress, bool byComment)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));
            var tokens = query.Split(new[] { ' ', ',', ';', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0)
                return new List<Client>();
            return State.Clients.Values.Where(client =>
            {
                var words = new List<string>();
                if (byName)
                    words.AddRange(Words(client.Name, client.Surname));
                if (byCard)
                    words.AddRange(Words(client.CardNumber));
                if (byAddress)
                    words.AddRange(client.Addresses.SelectMany(AddressWords));
                if (byComment)
                    words.AddRange(Words(client.Comment));
                var phones = byPhone ? client.Phones.Select(p => NormalizePhone(p.Value)).Where(p => p != null).ToList() : new List<string>();
                return tokens.All(token => words.Any(word => WordMatches(word, token, kind)) || PhoneMatches(phones, token, kind));
            }).ToList();
        }

        private IEnumerable<string> AddressWords(Address address)
        {
            var street = State.Streets.FirstOrDefault(s => s.Id == address.StreetId);
            return Words(street?.Name, address.House, address.Building, address.Flat, address.Index);
        }

        private static IEnumerable<string> Words(params string[] values)
        {
            return values.Where(value => value != null)
                .SelectMany(value => value.Split(new[] { ' ', ',', ';', '.' }, StringSplitOptions.RemoveEmptyEntries));
        }

        private static bool WordMatches(string word, string token, SearchKind kind)
        {
            return kind == SearchKind.Exact
                ? string.Equals(word, token, StringComparison.OrdinalIgnoreCase)
                : word.StartsWith(token, StringComparison.OrdinalIgnoreCase);
        }

        private static bool PhoneMatches(List<string> phones, string token, SearchKind kind)
        {
            if (phones.Count == 0 || !token.Any(char.IsDigit) || token.Any(c => !char.IsDigit(c) && "+()-".IndexOf(c) < 0))
                return false;
            var digits = new string(token.Where(char.IsDigit).ToArray());
            if (digits[0] == '8')
                digits = "7" + digits.Substring(1);
            return phones.Any(phone => kind == SearchKind.Exact ? phone == digits : phone.StartsWith(digits, StringComparison.Ordinal));
        }

        private void SeedClients()
        {
            Regions.Add(new Region { Id = new Guid("0E1F7C2A-7A51-4C3B-9A0C-3B1D4E5F6071"), Name = "Вахитовский" });
            Regions.Add(new Region { Id = new Guid("5D2C8B19-2F3E-4A6D-8C7B-9E0F1A2B3C4D"), Name = "Советский" });
            var trofimov = new Client
            {
                Id = new Guid("65B8855B-36F4-4C19-BEE0-582ABC718CEE"),
                Name = "Петр Сергеевич",
                Surname = "Трофимов",
                CardNumber = "1357",
                Comment = "вечный студент, постоянный клиент",
            };
            trofimov.Phones.Add(new ClientPhone { Value = "+71231237979", IsMain = true });
            trofimov.Phones.Add(new ClientPhone { Value = "+712312390987", IsMain = false });
            trofimov.Emails.Add("petr_stud@test.com");
            trofimov.Addresses.Add(new Address { StreetId = new Guid("83C8AB82-47A7-48A0-9AD9-E2BA111247CE"), RegionId = Regions[0].Id, House = "125", Flat = "80" });
            State.Clients.Add(trofimov.Id, trofimov);
        }
    }
}
