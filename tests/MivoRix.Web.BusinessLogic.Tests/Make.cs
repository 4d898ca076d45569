/*
 * Builds vehicles and DTOs for rule tests in memory, without touching the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxteLix.Web.Data;

namespace MivoRix.Web.BusinessLogic.Tests
{
    // Builds the small inputs of the rule tests.
    public static class Make
    {
        public static Vehicle Vehicle(DateTime registered, int district = 1, int type = 1, int ownership = 2, int brand = 1)
        {
            // The brand value fills both BrandId and ManufacturerId.
            return new Vehicle { RegisterDate = registered, PostalDistrictId = district, VehicleElectrictTypeId = type, OwnerShipTypeId = ownership, BrandId = brand, ManufacturerId = brand };
        }

        public static IEnumerable<Vehicle> Vehicles(int count, DateTime registered, int district = 1, int type = 1, int ownership = 2, int brand = 1)
        {
            // The Select is deferred, so each enumeration makes new Vehicle objects; a count of 0
            // gives none, and a negative count throws from Enumerable.Range.
            return Enumerable.Range(0, count).Select(index => Vehicle(registered, district, type, ownership, brand));
        }

        // Sets the values of a DTO whose setters are private (the database fills them).
        public static T Dto<T>(object values) where T : new()
        {
            var dto = new T();
            foreach (var property in values.GetType().GetProperties())
            {
                // Each property of the anonymous object is matched by name on T and set through
                // reflection, which reaches private setters. If T lacks a name, GetProperty
                // returns null and the call throws.
                typeof(T).GetProperty(property.Name).SetValue(dto, property.GetValue(values));
            }
            return dto;
        }
    }
}
