/*
 * Supplies the fixed set of vehicle brand names as a dictionary keyed by a Guid derived from each
 * name. CustomLpvSearchFilterList turns each entry into a tag option with the key as its id and
 * the name as its display text, and a lowercased copy of the name as its value.
 */
namespace Telvonex.SearchAgents.Lpv
{
    using Telvonex.OptimizerCommon.Util;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CarBrandList
    {
        /// <summary>
        /// A new dictionary is built on every call. ToDictionary throws if two names produce the
        /// same Guid, so the names must stay distinct. Changing the spelling of a name changes the
        /// id of that option.
        /// </summary>
        public static Dictionary<Guid, string> GetList()
        {
            return new List<string>
            {
                "Acura",
                "Alfa Romeo",
                "Audi",
                "Baz",
                "Bigbus",
                "BMW",
                "Bogdan",
                "Cadillac",
                "Chery",
                "Chevrolet",
                "Chrysler",
                "Citroen",
                "Dacia",
                "Daewoo",
                "Daf",
                "Daihatsu",
                "Dodge",
                "Faw",
                "Fiat",
                "Ford",
                "Gaz",
                "Geely",
                "Great Wall",
                "Honda",
                "Hummer",
                "Hyundai",
                "I-Van",
                "Infiniti",
                "Isuzu",
                "Iveco",
                "Izh",
                "Jac",
                "Jaguar",
                "Jeep",
                "Kamaz",
                "Kia",
                "Kraz",
                "Lancia",
                "Land Rover",
                "Ldv",
                "Lexus",
                "Man",
                "Maserati",
                "Mazda",
                "Maz",
                "Mercedes-Benz",
                "Mini",
                "Mitsubishi",
                "Nissan",
                "Opel",
                "Paz",
                "Peugeot",
                "Piaggio",
                "Porsche",
                "Ravon",
                "Renault",
                "Scania",
                "Seat",
                "Skoda",
                "Smart",
                "Ssang Yong",
                "Subaru",
                "Suzuki",
                "Tata",
                "Tesla",
                "Toyota",
                "Uaz",
                "Vaz",
                "Volkswagen",
                "Volvo",
                "Zaz",
                "Zil"
             }.ToDictionary(b => GetId(b), b => b);
        }

        /// <summary>
        /// The prefix is joined with no separator, so a name "X" is hashed as "Car brandX".
        /// </summary>
        private static Guid GetId(string inputString)
        {
            return HashUtil.GetGuid("Car brand" + inputString);
        }
    }
}
