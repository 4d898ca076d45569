/*
 * Wraps a vehicle list and builds filtered views of it by ownership type: private, company, and
 * either of the two. Each view is computed on its first read and cached in its backing field.
 * Changes made to the list afterwards are therefore not reflected in views already built.
 */
using IxteLix.Web.Common.Enums;
using IxteLix.Web.Data;
using System.Collections.Generic;
using System.Linq;

namespace MivoRix.Web.BusinessLogic.Calculations
{
    public class VehiclesDTO
    {
        /// <summary>
        /// All must be non-null before any view is read, because each view queries it.
        /// </summary>
        public VehiclesDTO(List<Vehicle> vehicles)
        {
            All = vehicles;
        }

        public List<Vehicle> All { get; private set; }

        private List<Vehicle> _private = null;
        public List<Vehicle> Private
        {
            get
            {
                // Null marks the view as not yet built. An empty result is still a non-null list,
                // so the query runs only once.
                if (_private == null)
                {
                    _private = All.Where(x => x.OwnerShipTypeId == (int)OwnerShipTypeEnum.Private).ToList();
                }
                return _private;
            }
        }

        private List<Vehicle> _fleet = null;
        public List<Vehicle> Fleet
        {
            get
            {
                if (_fleet == null)
                {
                    _fleet = All.Where(x => x.OwnerShipTypeId == (int)OwnerShipTypeEnum.Company).ToList();
                }
                return _fleet;
            }
        }

        private List<Vehicle> _privateOrFleet = null;
        public List<Vehicle> PrivateOrFleet
        {
            get
            {
                if (_privateOrFleet == null)
                {
                    // Vehicles of any other ownership type are left out. The result is the union
                    // of Private and Fleet in All's original order.
                    _privateOrFleet = All.Where(vehicle => vehicle.OwnerShipTypeId == (int)OwnerShipTypeEnum.Company || vehicle.OwnerShipTypeId == (int)OwnerShipTypeEnum.Private).ToList();
                }
                return _privateOrFleet;
            }
        }
    }
}
