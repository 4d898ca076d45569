-- Settings rows the services read, then a small sample market (Slough and around).

INSERT INTO "SysParamGroup" ("Id", "Name") VALUES
 (1, 'EV Market Score'), (2, 'Local Charging Score'), (3, 'Socio-economic Score'), (4, 'IxteLix Score'), (5, 'Forecast'), (6, 'Dashboard');

INSERT INTO "SysParam" ("SysParamGroupId", "ParamName", "ParamValue", "IsComplex") VALUES
 (1, 'Pev Density Score', 0.40, false), (1, 'Market Growth Score', 0.30, false), (1, 'Network Reliance Score', 0.30, false),
 (2, 'Charger Density Score', 0.50, false), (2, 'Charging Speed Score', 0.50, false),
 (3, 'Car Ownership Score', 0.20, false), (3, 'Drive to Work Score', 0.20, false), (3, 'Income Score', 0.20, false),
 (3, 'Qualification Score', 0.20, false), (3, 'Parking Score', 0.20, false),
 (4, 'EV Market Score', 0.35, false), (4, 'Local Charging Score', 0.25, false), (4, 'Socio-economic Score', 0.25, false),
 (4, 'Asset type score', 0.15, false),
 (5, 'Short term forecast year', 2027, false), (5, 'Mid term forecast year', 2030, false), (5, 'Long term forecast year', 2035, false),
 (6, 'Current Quarter', 20264, true);

-- Score ranges: values are percentages; the first row that holds the value wins.
INSERT INTO "SysParamsRanx" ("Name", "GreaterThan", "LessThan", "Category", "Description")
SELECT n.name, r.gt, r.lt, r.category, replace(n.text, '#', r.word)
FROM (VALUES
  ('EV Lab score', 'The site is # for EV charging.'),
  ('Local EV market', 'Demand for EV charging around the site is #.'),
  ('Local EV charging infrastructure', 'The need for new charging infrastructure around the site is #.'),
  ('Local socio-economic indicators', 'The expected EV adoption around the site is #.'),
  ('PEV Local Market Density', 'There are {0} plug-in EVs within an hour''s drive; they are {1} of local cars against {2} nationally (#).'),
  ('Local Network Reliance', 'Pure electric cars are {0} of local EVs against {1} nationally (#).'),
  ('Market Growth', 'The local EV market grows by {0} a year against {1} nationally (#).'),
  ('Supply of Charging Infrastructure', 'Charging bays per EV around the site are #.'),
  ('Network Speed', 'Local charging speed differs from the national average by {0} (#).'),
  ('Car Ownership', 'Car ownership is #.'),
  ('Drive to Work', 'The share of people driving to work is #.'),
  ('Parking', 'Dedicated home parking is #.'),
  ('Economic Indicator', 'Income and qualifications are #.')
) AS n(name, text)
CROSS JOIN (VALUES
  (NULL::numeric, 90::numeric, 'Below Average', 'below average'),
  (90, 110, 'In Line', 'in line with the national average'),
  (110, NULL, 'Above Average', 'above average')
) AS r(gt, lt, category, word);

INSERT INTO "AssetType" ("Id", "AssetClass", "Detail", "Factor") VALUES
 (1, 'INDUSTRIAL', 'Multi let industrial', 0.80),
 (2, 'INDUSTRIAL', 'Logistics with low office content', 0.70),
 (3, 'OTHER', 'Default value (1:1)', 1.00),
 (4, 'RETAIL', 'Bulky Goods retail park', 1.10),
 (5, 'RETAIL', 'Bulky Goods retail park with A3', 1.15),
 (6, 'LEISURE', 'Gym / Cinema / Bowling / Restaurants', 1.20),
 (7, 'OFFICE', 'In town', 0.90),
 (8, 'RETAIL', 'Shopping centre in town centre', 1.25),
 (9, 'RETAIL', 'Supermarket', 1.20),
 (10, 'INDUSTRIAL', 'Logistics with high office content', 0.75),
 (11, 'RETAIL', 'A1 Shopping Park (fashion)', 1.15),
 (12, 'RETAIL', 'Shopping centre out of town', 1.20),
 (13, 'OFFICE', 'Out of town', 0.85);

INSERT INTO "SysParamsRanx" ("Name", "EqualsValue", "Category", "Description")
SELECT 'Demand based on asset type', "AssetClass" || ' - ' || "Detail",
       CASE WHEN "Factor" < 0.9 THEN 'Below Average' WHEN "Factor" <= 1.1 THEN 'In Line' ELSE 'Above Average' END,
       'A ' || lower("Detail") || ' (' || lower("AssetClass") || ') site draws ' ||
       CASE WHEN "Factor" < 0.9 THEN 'less' WHEN "Factor" <= 1.1 THEN 'the usual' ELSE 'more' END || ' charging demand.'
FROM "AssetType";

INSERT INTO "ReportFixedContent" ("Overview", "Forecast", "Copyright", "CopyrightSign", "NextSteps", "FutureEVChargingBaysExpectation",
    "LeadingContactName", "LeadingContactPhone", "LeadingContactEmail", "BackupContactName", "BackupContactPhone", "BackupContactEmail", "Disclaimer")
VALUES ('{0} is a {1} {2}. It has {3} parking spaces and {4} charging bays today.',
        'The forecast of charging bays the site needs runs from {0} to {1}.',
        'All rights reserved. This report may not be copied without permission.', '© IxteLix',
        'Contact us to plan the installation of the recommended charging bays.',
        'The number of charging bays the site needs grows with the local EV market.',
        'Alex Morgan', '+44 20 7946 0000', 'alex.morgan@ixtelix.example',
        'Sam Patel', '+44 20 7946 0001', 'sam.patel@ixtelix.example',
        'Figures are estimates from public data and may change.');

INSERT INTO "SocioHouseholdsParking" ("Detached", "SemiDetached", "Terraced", "FlatPurposeBuilt", "FlatConversion", "FlatWithinCommercialBuilding", "CaravanOrTemporary")
VALUES (0.95, 0.85, 0.45, 0.25, 0.15, 0.10, 0.50);

INSERT INTO "BaysWeight" ("NumberOfBaysIntervalStart", "NumberOfBaysIntervalEnd", "Weight") VALUES (0, 5, 1.10), (6, 20, 1.20), (21, 100000, 1.30);

-- National car fleet: all cars and EVs by year, EVs following an S-curve.
INSERT INTO "EVMarketProjection" ("Year", "AnnualEVsSales", "TotalEVsRegistered", "TotalCarsRegistered")
SELECT y, (ev - lag(ev, 1, ev * 0.7) OVER (ORDER BY y))::integer, ev::integer, cars::integer
FROM (SELECT y, 31000000 + (y - 2015) * 200000 AS cars,
             round((31000000 + (y - 2015) * 200000) / (1 + exp(-(y - 2032) / 3.0))) AS ev
      FROM generate_series(2015, 2045) y) p;

INSERT INTO "CarStatistic" ("VehicleElectrictTypeId", "CO2Emissions", "YearlyKmDriven") VALUES
 (NULL, 150, 12000), (1, 0, 11000), (2, 60, 12000), (3, 40, 12000);

INSERT INTO "QuarterlySessionsPerCharger" ("QuarterYear", "QuarterIndex", "SessionsPerCharger")
SELECT y, q, 40 + (y - 2024) * 12 + q * 3 FROM generate_series(2024, 2026) y, generate_series(1, 4) q;

INSERT INTO "SegmentMinuteItem" ("Id", "Minutes") VALUES (1, 15), (2, 30), (3, 45), (4, 60);

-- Sample market
INSERT INTO "Region" ("Id", "Name") VALUES (1, 'London'), (2, 'South East'), (3, 'East of England'), (4, 'North West');

INSERT INTO "PostalDistrict" ("Id", "District", "RegionId", "PassengerCars") VALUES
 (1, 'SL1', 2, 21000), (2, 'SL2', 2, 18000), (3, 'SL3', 2, 16000), (4, 'SL4', 2, 17000), (5, 'SL6', 2, 24000),
 (6, 'HP1', 3, 20000), (7, 'RG1', 2, 19000), (8, 'W1', 1, 12000), (9, 'EC1', 1, 10000), (10, 'M1', 4, 15000);

-- Postcodes with their coordinates (the TravelTime stand-in keeps the same list); one without.
INSERT INTO "PostalCode" ("Code", "Lat", "Long") VALUES
 ('SL1 1AA', 51.5105, -0.5950), ('SL1 2BB', 51.5120, -0.6010), ('SL2 1AA', 51.5330, -0.6000), ('SL3 1AA', 51.4990, -0.5480),
 ('SL4 1AA', 51.4810, -0.6100), ('SL6 1AA', 51.5300, -0.7600), ('HP1 1AA', 51.7500, -0.4800), ('RG1 1AA', 51.4550, -0.9700),
 ('W1 1AA', 51.5150, -0.1420), ('EC1 1AA', 51.5230, -0.1000), ('M1 1AA', 53.4800, -2.2400), ('SL1 9ZZ', NULL, NULL),
 ('SL2 2BB', 51.5360, -0.6040), ('SL3 2BB', 51.5010, -0.5430), ('SL4 2BB', 51.4830, -0.6150), ('SL6 2BB', 51.5250, -0.7700),
 ('HP1 2BB', 51.7530, -0.4780), ('RG1 2BB', 51.4580, -0.9650), ('W1 2BB', 51.5170, -0.1460), ('EC1 2BB', 51.5250, -0.0950),
 ('M1 2BB', 53.4830, -2.2350), ('OX1 1AA', 51.7520, -1.2577);

INSERT INTO "SocioHousehold" ("DistrictId", "Detached", "SemiDetached", "Terraced", "FlatPurposeBuilt", "FlatConversion", "FlatWithinCommercialBuilding", "CaravanOrTemporary", "AllProperties")
SELECT d, 1000 + d * 100, 2000 + d * 50, 3000 - d * 100, 1500 + d * 120, 400, 150, 20,
       (1000 + d * 100) + (2000 + d * 50) + (3000 - d * 100) + (1500 + d * 120) + 400 + 150 + 20
FROM generate_series(1, 10) d;

INSERT INTO "SocioPopulation" ("DistrictId", "People", "PeopleDrivingToWork", "People16Plus", "PeopleLevel4", "AverageIncomeAfterHousing")
SELECT d, 20000 + d * 1000, 6000 + d * 150, 16000 + d * 800, 5000 + d * 400,
       CASE WHEN d = 10 THEN NULL ELSE 450 + d * 10 END
FROM generate_series(1, 10) d;

INSERT INTO "Manufacturer" ("Id", "Name") VALUES (1, 'Tesla'), (2, 'Nissan'), (3, 'BMW'), (4, 'Kia'), (5, 'Volkswagen'), (6, 'Renault');
INSERT INTO "Brand" ("Id", "Name", "ManufacturerId") VALUES (1, 'Model 3', 1), (2, 'Leaf', 2), (3, 'i3', 3), (4, 'Niro', 4), (5, 'ID.3', 5), (6, 'Zoe', 6);

-- 4000 EVs registered from 2011 to the end of the current quarter (2026 Q4), more each year;
-- every fourth one a fleet car; district, type and brand follow from the row number.
INSERT INTO "Vehicle" ("PostalDistrictId", "OwnerShipTypeId", "VehicleElectrictTypeId", "BrandId", "ManufacturerId", "RegisterDate",
                       "BatterySize", "ChargingCapacityAC", "ChargingCapacityDC")
SELECT 1 + i % 10,
       CASE WHEN i % 4 = 0 THEN 1 ELSE 2 END,
       t, b, b,
       date '2011-01-01' + floor(5843 * sqrt(i / 4000.0))::integer,
       CASE t WHEN 1 THEN 40 + (i % 5) * 10 WHEN 2 THEN 12 ELSE 20 END,
       CASE WHEN i % 2 = 0 THEN 7 ELSE 11 END,
       CASE WHEN t = 1 THEN 50 + (i % 3) * 50 END
FROM (SELECT i, 1 + (i / 10) % 5 / 3 + (i / 10) % 5 / 4 AS t, 1 + (i % 7) % 6 AS b FROM generate_series(1, 4000) i) v;

-- Charge points: every speed, valid and invalid statuses, free, paid and unknown costs.
INSERT INTO "ChargersApi" ("Id", "Uuid", "OperatorInfoTitle", "UsageCost", "Town", "PostCode", "PostalDistrictId", "Lat", "Long", "StatusTypeTitle", "DateCreated") VALUES
 (101, 'uuid-101', 'Pod Point', 'Free', 'Slough', 'SL1 1AA', 1, 51.5110, -0.5960, 'Operational', '2019-05-01'),
 (102, 'uuid-102', 'BP Pulse', '£0.45/kWh', 'Slough', 'SL1 2BB', 1, 51.5125, -0.6015, 'Operational', '2026-11-02'),
 (103, 'uuid-103', 'Tesla', '£0.55/kWh', 'Slough', 'SL2 1AA', 2, 51.5335, -0.6005, 'Operational', '2026-08-15'),
 (104, 'uuid-104', 'Ionity', NULL, 'Slough', 'SL3 1AA', 3, 51.4995, -0.5485, 'Operational', '2026-10-20'),
 (105, 'uuid-105', 'Source London', 'Unknown', 'Windsor', 'SL4 1AA', 4, 51.4815, -0.6105, 'Partly Operational (Mixed)', '2022-03-10'),
 (106, 'uuid-106', 'Pod Point', '£0.30/kWh', 'Maidenhead', 'SL6 1AA', 5, 51.5305, -0.7605, 'Not Operational', '2021-07-07'),
 (107, 'uuid-107', 'Gridserve', 'Free', 'Reading', 'RG1 1AA', 7, 51.4555, -0.9705, 'Operational', '2026-07-01'),
 (108, 'uuid-108', 'Tesla', '£0.50/kWh', 'Hemel Hempstead', 'HP1 1AA', 6, 51.7505, -0.4805, 'Operational', '2025-01-20'),
 (109, 'uuid-109', 'Source London', 'Free', 'London', 'W1 1AA', 8, 51.5155, -0.1425, 'Operational', '2023-09-09'),
 (110, 'uuid-110', 'Shell Recharge', '£0.65/kWh', 'London', 'EC1 1AA', 9, 51.5235, -0.1005, 'Operational', '2026-11-25'),
 (111, 'uuid-111', 'Instavolt', '£0.70/kWh', 'Manchester', 'M1 1AA', 10, 53.4805, -2.2405, 'Operational', '2024-06-30');

INSERT INTO "ChargerConnection" ("ChargerUuId", "ConnectionTypeTitle", "ConnectionStatusTitle", "ConnectionPowerkW", "Quantity", "ConnectionSpeed") VALUES
 ('uuid-101', 'Type 2', 'Operational', 3.7, 2, 'SLOW CHARGER'),
 ('uuid-101', 'Type 2', 'Operational', 7, 2, 'FAST CHARGER'),
 ('uuid-102', 'CCS', 'Operational', 50, 2, 'RAPID CHARGER'),
 ('uuid-102', 'Type 2', 'Operational', 22, 1, 'FAST CHARGER'),
 ('uuid-103', 'Tesla Supercharger', 'Currently Available (Automated Status)', 150, 6, 'RAPID CHARGER'),
 ('uuid-104', 'CCS', 'Unknown', 100, 4, 'RAPID CHARGER'),
 ('uuid-105', 'Type 2', 'Partly Operational (Mixed)', 7, 3, 'FAST CHARGER'),
 ('uuid-105', 'Type 2', 'Not Operational', 7, 1, 'FAST CHARGER'),
 ('uuid-106', 'Type 2', 'Not Operational', 22, 2, 'FAST CHARGER'),
 ('uuid-107', 'CCS', 'Operational', 350, 4, 'RAPID CHARGER'),
 ('uuid-107', 'Type 2', 'Operational', 11, 2, 'FAST CHARGER'),
 ('uuid-108', 'Tesla Supercharger', 'Operational', 250, 8, 'RAPID CHARGER'),
 ('uuid-109', '3-pin', 'Operational', 3, 4, 'SLOW CHARGER'),
 ('uuid-110', 'CCS', 'Operational', 75, 2, 'RAPID CHARGER'),
 ('uuid-111', 'CHAdeMO', 'Operational', 50, 2, 'RAPID CHARGER');

INSERT INTO "Company" ("Id", "Name") VALUES (1, 'IxteLix'), (2, 'Acme Estates');
INSERT INTO "Asset" ("Id", "CompanyId", "AssetName") VALUES (1, 2, 'Acme Retail Fund');
INSERT INTO "AspNetUser" ("Id", "Email", "IsActive", "CompanyId") VALUES
 ('user-admin', 'admin@ixtelix.example', true, 1), ('user-jane', 'Jane.Doe@acme.example', true, 2);
INSERT INTO "ImportStatu" ("ParamName", "UserId", "Timestamp") VALUES ('ChargersData', 'user-admin', '2026-12-01 08:00');

INSERT INTO "Site" ("Id", "SiteId", "SiteName", "Address", "PostalCodeId", "DriveTime", "NumParkingSpaces", "ParkingOccupacy", "ChargingBays", "AssetId", "AssetTypeId")
SELECT 1, 1001, 'Slough Retail Park', 'Bath Road, Slough', "Id", 60, 400, 75, 4, 1, 4 FROM "PostalCode" WHERE "Code" = 'SL1 1AA';

-- Its drive-time districts, as the TravelTime stand-in puts them (each segment holds the nearer ones too).
INSERT INTO "SiteDriveTimeDistrict" ("SiteId", "SegmentMinuteId", "DistrictId")
SELECT 1, s, d FROM generate_series(1, 4) s, generate_series(1, 9) d
WHERE d <= CASE s WHEN 1 THEN 4 WHEN 2 THEN 5 WHEN 3 THEN 7 ELSE 9 END;

-- Identity columns go on after the rows given here.
DO $$
DECLARE t text;
BEGIN
    FOR t IN SELECT table_name FROM information_schema.columns
             WHERE table_schema = 'public' AND column_name = 'Id' AND is_identity = 'YES'
    LOOP
        EXECUTE format('SELECT setval(pg_get_serial_sequence(%L, ''Id''), coalesce((SELECT max("Id") FROM %I), 0) + 1, false)', '"' || t || '"', t);
    END LOOP;
END
$$;
