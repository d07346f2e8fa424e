-- Schema of the local database (SQLite), run once when a new data folder is opened.
CREATE TABLE Config (ConfigKey TEXT PRIMARY KEY, ConfigValue TEXT);
CREATE TABLE ConfigLong (ConfigKey TEXT PRIMARY KEY, ConfigValue TEXT);
CREATE TABLE Customer (CustomerID TEXT PRIMARY KEY, CustomerIDShown TEXT, Title TEXT, FirstName TEXT, LastName TEXT, AddName TEXT,
  Street TEXT, ZIPCode TEXT, City TEXT, Region TEXT, Country TEXT, PostBox TEXT, PBZIPCode TEXT, PBCity TEXT,
  Phone TEXT, Phone2 TEXT, Fax TEXT, Mobile TEXT, Email TEXT, Remark TEXT, Special01 TEXT, Special02 TEXT, Special03 TEXT,
  ComplThirdPCompanyName TEXT, ComplThirdPPerson TEXT, ComplThirdPStreet TEXT, ComplThirdPCity TEXT, ComplThirdPZipcode TEXT,
  ComplThirdPPoBox TEXT, ComplThirdPPoZipCode TEXT, ComplThirdPPoCity TEXT, ComplThirdPPhone TEXT, ComplThirdPEmail TEXT,
  LastChange DATETIME, ReplikID TEXT);
CREATE TABLE System (SystemID TEXT PRIMARY KEY, SystemIDShown TEXT, CustomerID TEXT, Identifier TEXT, ShortName TEXT, Recipient TEXT,
  OwnerAddress TEXT, Street TEXT, ZIPCode TEXT, City TEXT, Region TEXT, Country TEXT, Selection TEXT, Refrigerant TEXT,
  ContactPerson TEXT, Phone TEXT, Fax TEXT, Mobile TEXT, Email TEXT, Remark TEXT, Special01 TEXT, Special02 TEXT, Special03 TEXT,
  InstallDate DATETIME, LastMaintenance DATETIME, NextMaintenance DATETIME, MaintenanceInterval TEXT, FurnaceYear TEXT, BoilerYear TEXT,
  CrossSectionType TEXT, CrossDimA TEXT, CrossDimB TEXT, OffsetFactor TEXT, PitotFactor TEXT, AbsPressure TEXT,
  TempAmbAir TEXT, HumAmbAir TEXT, DewpAmbAir TEXT, Altitude TEXT,
  Special04 TEXT, Special05 TEXT, Special06 TEXT, Special07 TEXT, Special08 TEXT, Special09 TEXT, Special10 TEXT, AltitudeUnit TEXT, PressureUnit TEXT, OffsetFactorDefault TEXT, FactoryNumber TEXT, NozzleSize TEXT, SprayAngle TEXT,
  OilPressure TEXT, OperatingPressure TEXT, PipeType TEXT, PipeVolume TEXT, BoilerManufacturer TEXT, BoilerType TEXT,
  BoilerPower TEXT, BoilerPowerUnit TEXT, BoilerPowerText TEXT, FurnaceManufacturer TEXT, FurnaceType TEXT, FurnaceFuel TEXT,
  FurnaceOrderNumber TEXT, FurnaceSerialNumber TEXT, FurnacePower TEXT, FurnacePowerUnit TEXT, FurnacePowerText TEXT,
  RefrigerantUnit TEXT, OilAmountUnit TEXT, FillupRefrigerant TEXT, FillupOil TEXT, MaxPressHigh TEXT, MaxPressLow TEXT,
  TelltaleNumber TEXT, ComplDescription TEXT, ComplSicNaics TEXT, ComplThirdPSameasFolder TEXT, ComplThirdPCompanyName TEXT,
  ComplThirdPPerson TEXT, ComplThirdPStreet TEXT, ComplThirdPCity TEXT, ComplThirdPZipcode TEXT, ComplThirdPPoBox TEXT,
  ComplThirdPPoZipCode TEXT, ComplThirdPPoCity TEXT, ComplThirdPPhone TEXT, ComplThirdPEmail TEXT, ComplEquipment TEXT,
  ComplEquipmentId TEXT, ComplEquipmentManufacturer TEXT, ComplEquipmentModel TEXT, ComplEquipmentSerial TEXT,
  ComplEquipmentSiteRated TEXT, ComplEquipmentSiteRpm TEXT, ComplEquipmentEngineHorsePower TEXT, ComplEquipmentO2Correct TEXT,
  ComplEquipmentPermitNo TEXT, ComplEquipmentPermitCo TEXT, ComplEquipmentPermitNOx TEXT, ComplEquipmentPermitLoad TEXT,
  ComplEquipmentPermitUnit TEXT, ComplFuelType TEXT, ComplFuelName TEXT, ComplFuelFFactor TEXT, ComplFuelHeatInput TEXT,
  ComplFuelEngineHorsepower TEXT, ComplFuelSpecificFuelComsumption TEXT, ComplTestDataType TEXT, ComplTestDataPoint TEXT,
  ComplTestDataHourOperated TEXT, ComplTestDataFuelUsage TEXT, ComplTestDataFuelHeatContent TEXT, PowerUnit TEXT, PercentUnit TEXT,
  FuelUsageUnit TEXT, TestDataFuelHeatCUnit TEXT, TestDataPSigUnit TEXT,
  DataSheet TEXT, LastChange DATETIME, ReplikID TEXT);
CREATE TABLE Measurement (MeasurementID TEXT PRIMARY KEY, SystemID TEXT, MeasureTime DATETIME, EndTime DATETIME, Type INTEGER,
  Remark TEXT, Signature TEXT, ParentID TEXT, Ranges TEXT, ApplicationData TEXT, FormularID TEXT,
  ComplPreCheckID TEXT, ComplPostCheckID TEXT, ComplRepeatabilityCheckID TEXT, ComplStabilityCheckID TEXT,
  LastChange DATETIME, ReplikID TEXT);
CREATE TABLE Task (TaskID TEXT PRIMARY KEY, SystemID TEXT, Employee1 TEXT, Employee2 TEXT, Employee3 TEXT, Employee4 TEXT,
  Instrument1 TEXT, Instrument2 TEXT, Instrument3 TEXT, Instrument4 TEXT, InitialTime DATETIME, StartTime DATETIME, EndTime DATETIME,
  TimeBefore TEXT, TimeAfter TEXT, Price TEXT, Description TEXT, TaskType TEXT, TaskState TEXT, Rapport TEXT,
  Special01 TEXT, Special02 TEXT, Special03 TEXT, Remark TEXT, StartExecution DATETIME, EndExecution DATETIME, Signature TEXT,
  TaskZone TEXT, LastChange DATETIME, ReplikID TEXT);
CREATE TABLE Employee (EmployeeID TEXT PRIMARY KEY, FirstName TEXT, LastName TEXT, LastChange DATETIME, ReplikID TEXT);
CREATE TABLE Formular (FormularID TEXT PRIMARY KEY, Template TEXT, Name TEXT, Datum DATETIME, LastChange DATETIME);
CREATE TABLE SystemData (SystemDataID TEXT PRIMARY KEY, SystemID TEXT, Datum DATETIME, Data TEXT, LastChange DATETIME);
CREATE TABLE RefrigerantStock (EntryID TEXT PRIMARY KEY, Refrigerant TEXT, Amount TEXT, UnitRefrigerant TEXT, ExecutionDate DATETIME,
  BookingDate DATETIME, SystemID TEXT, CustomerID TEXT, Recipient TEXT, ShortName TEXT, Type INTEGER, Remark TEXT, LastChange DATETIME);
CREATE TABLE Report (TemplateName TEXT PRIMARY KEY, Description TEXT, Culture TEXT, TemplateXML TEXT, LastChange DATETIME, ReplikID TEXT);
-- The generic measurement template (type 0, written by the report design's engine): the view of a measurement prints through it
-- when its type has no template of its own. Each template lists the data fields it places (DatabaseFields), as Report design writes it,
-- so that its print names them.
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.0', 'Measurement', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>CustomerCustomerIDShown</DataField><DataField>CustomerLastName</DataField><DataField>SystemSystemIDShown</DataField><DataField>SystemShortName</DataField><DataField>MeasurementStartTime</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Measurement</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Customer</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>260</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>CustomerCustomerIDShown</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>260</Y><Width>1000</Width><Height>60</Height><Type>data</Type><Text>CustomerLastName</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>System</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>SystemSystemIDShown</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>320</Y><Width>1000</Width><Height>60</Height><Type>data</Type><Text>SystemShortName</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Date</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>MeasurementStartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>1900</Width><Height>2300</Height><Type>table</Type><TableArea>1</TableArea><TableRange>0</TableRange><TableType>0</TableType><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
-- the plainest working data: the template of measure type 99, the one the online measurement starts with (its layout is made in Report design;
-- until then the generic one's)
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.99', 'Online measurement', Culture, TemplateXML FROM Report WHERE TemplateName = 'MeasureData.0';
-- the heating check's report (type 3010, its Report tab): the entered values, the 009 HeatingCheck plugin's points with the scales the tab draws
-- by parameter (3010, 30101-30103), its advice to the page's foot and the remarks (advice copied in, closing text) on a second page
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3010', 'Heating check', '1033', '<Report>
  <Page><Pages>2</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>CustomerCustomerIDShown</DataField><DataField>CustomerLastName</DataField><DataField>SystemSystemIDShown</DataField><DataField>SystemIdentifier</DataField><DataField>Baujahr</DataField><DataField>Nutzflaeche</DataField><DataField>Abgasverlust</DataField>
  <DataField>Heizungscheck.PunkteWaermeerzeugerText</DataField><DataField>Heizungscheck.PunkteWaermeverteilungText</DataField><DataField>Heizungscheck.PunkteWaermeuebergabeText</DataField><DataField>Heizungscheck.PunkteSummeText</DataField><DataField>Heizungscheck.Empfehlung</DataField><DataField>Heizungscheck.TextSeite3</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Heating check</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Customer</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>260</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>CustomerCustomerIDShown</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>260</Y><Width>1000</Width><Height>60</Height><Type>data</Type><Text>CustomerLastName</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>System</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>SystemSystemIDShown</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>320</Y><Width>1000</Width><Height>60</Height><Type>data</Type><Text>SystemIdentifier</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Year of construction</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>Baujahr</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Heated floor area</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>Nutzflaeche</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Flue gas loss</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>500</Width><Height>60</Height><Type>data</Type><Text>Abgasverlust</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>700</Y><Width>900</Width><Height>60</Height><Type>data</Type><Text>Heizungscheck.PunkteWaermeerzeugerText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>700</Y><Width>1000</Width><Height>150</Height><Type>chart</Type><Text>30101</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>900</Y><Width>900</Width><Height>60</Height><Type>data</Type><Text>Heizungscheck.PunkteWaermeverteilungText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>900</Y><Width>1000</Width><Height>150</Height><Type>chart</Type><Text>30102</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>900</Width><Height>60</Height><Type>data</Type><Text>Heizungscheck.PunkteWaermeuebergabeText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>1100</Y><Width>1000</Width><Height>150</Height><Type>chart</Type><Text>30103</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1300</Y><Width>900</Width><Height>60</Height><Type>data</Type><Text>Heizungscheck.PunkteSummeText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1000</X><Y>1300</Y><Width>1000</Width><Height>150</Height><Type>chart</Type><Text>3010</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1500</Y><Width>1900</Width><Height>60</Height><Type>static</Type><Text>Recommendations</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1560</Y><Width>1900</Width><Height>1300</Height><Type>data</Type><Text>Heizungscheck.Empfehlung</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>60</Height><Type>static</Type><Text>Remarks</Text><PageNumber>2</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>160</Y><Width>1900</Width><Height>2700</Height><Type>data</Type><Text>Heizungscheck.TextSeite3</Text><PageNumber>2</PageNumber><FontType>standard</FontType></Field>
</Report>');
-- the compliance report's parts (3920: 017 TabPageSelect chooses them, TabPageReport.GetAllFields fills their fields; each part's page follows
-- the previous part's), each a title and the fields the report fills for it: the recorded data of the chosen test (3030, a calibration test's
-- 3045-3048): start, stop, instrument, the values of each full minute 1:00 to 16:00 (a stability test's default run) by the names the report
-- gives them (<m:ss>_<unit>_<gas>) and a source test's means, deviations and decisions; the pre- and post-test (3041) and the repeatability and
-- stability checks (3045, 3047) a source test links; its results (3031-3034 by equipment) and its site (3042)
WITH RECURSIVE Minute(M) AS (SELECT 1 UNION ALL SELECT M + 1 FROM Minute WHERE M < 16),
  Gas(C, Name, Unit) AS (VALUES (0, 'O2', '%'), (1, 'CO', 'ppm'), (2, 'NO', 'ppm'), (3, 'NO2', 'ppm')),
  Part(T, Title, Kind) AS (VALUES (3030, 'Recorded data', 'data'), (3045, 'Repeatability test', 'data'), (3046, 'Linearity test', 'data'),
    (3047, 'Stability test', 'data'), (3048, 'Bias test', 'data'), (3041, 'Pre-calibration', 'checks'), (3031, 'Test results: boilers', 'results'),
    (3032, 'Test results: water heaters', 'results'), (3033, 'Test results: special heaters', 'results'),
    (3034, 'Test results: hot air generators and radiators', 'results'), (3042, 'Site information', 'site')),
  List(Kind, I, Label, Name) AS (VALUES ('data', 0, 'Start', 'Compliance.StartDate'), ('data', 1, 'Stop', 'Compliance.StopDate'),
    ('data', 2, 'Instrument', 'MeasurementInstrument'), ('data', 3, 'Time', NULL), ('data', 20, 'Mean', 'Compliance.Mean'),
    ('data', 21, 'Deviation', 'Compliance.Dev'), ('data', 22, 'Decision', 'Compliance.Decision'), ('results', 0, 'Test date', 'Compliance.TestDate'),
    ('results', 1, 'Equipment', 'SystemComplEquipmentText'),
    ('results', 2, '90 % of permit load', 'Compliance.Above90Percent'), ('results', 3, 'O2 corrected (%)', 'Compliance.CorrO2'),
    ('results', 4, 'CO corrected (ppm)', 'Compliance.CorrCO'), ('results', 5, 'NO corrected (ppm)', 'Compliance.CorrNO'),
    ('results', 6, 'NO2 corrected (ppm)', 'Compliance.CorrNO2'), ('results', 7, 'NOx corrected (ppm)', 'Compliance.CorrNOx'),
    ('results', 8, 'NOx (lb/MMBtu)', 'Compliance.NOX_LB_MMBTU'), ('results', 9, 'CO (lb/MMBtu)', 'Compliance.CO_LB_MMBTU'),
    ('results', 10, 'NOx (lb/hr)', 'Compliance.NOX_LB_HR'), ('results', 11, 'CO (lb/hr)', 'Compliance.CO_LB_HR'),
    ('results', 12, 'NOx (g/hp-hr)', 'Compliance.NOX_GM_HP_HRS'), ('results', 13, 'CO (g/hp-hr)', 'Compliance.CO_GM_HP_HRS'),
    ('results', 14, 'Engine horsepower', 'Compliance.EngineHorsepower'), ('site', 0, 'Customer', 'CustomerLastName'),
    ('site', 1, 'Site', 'SystemIdentifier'), ('site', 2, 'Street', 'SystemStreet'), ('site', 3, 'City', 'SystemCity'),
    ('site', 4, 'Description', 'SystemComplDescription'), ('site', 5, 'SIC/NAICS', 'SystemComplSicNaics'), ('site', 6, 'Equipment', 'SystemComplEquipmentText'),
    ('site', 7, 'Equipment ID', 'SystemComplEquipmentId'), ('site', 8, 'Manufacturer', 'SystemComplEquipmentManufacturer'),
    ('site', 9, 'Model', 'SystemComplEquipmentModel'), ('site', 10, 'Serial number', 'SystemComplEquipmentSerial'),
    ('site', 11, 'Permit number', 'SystemComplEquipmentPermitNo'), ('site', 12, 'Fuel', 'SystemComplFuelName')),
  Checks(T, P, Label, Y) AS (VALUES (3041, 'PreCheck', 'Pre-test', 260), (3041, 'PostCheck', 'Post-test', 860),
    (3045, 'RepeatabilityCheck', 'Repeatability check', 1780), (3047, 'StabilityCheck', 'Stability check', 1780)),
  Test(R, Name) AS (VALUES (0, 'Zero'), (1, 'Span'), (2, 'Interference')),
  -- the fields of each part: type, place, width, text (a start or stop date with its time beside it, the instrument with its serial number)
  Item(T, Type, X, Y, W, Text) AS (
    SELECT T, 'static', 100, 260 + 60 * I, 400, Label FROM Part JOIN List USING (Kind)
    UNION ALL SELECT T, 'data', 500, 260 + 60 * I, 1500, Name FROM Part JOIN List USING (Kind) WHERE Kind <> 'data' AND Name IS NOT NULL
    UNION ALL SELECT T, 'data', 500, 260 + 60 * I, 400, Name FROM Part JOIN List USING (Kind) WHERE Kind = 'data' AND I < 20 AND Name IS NOT NULL
    UNION ALL SELECT T, 'data', 900, 260 + 60 * I, 600, replace(replace(Name, 'Date', 'Time'), 'Instrument', 'SerialNumber') FROM Part JOIN List USING (Kind) WHERE Kind = 'data' AND I < 20 AND Name IS NOT NULL
    UNION ALL SELECT T, 'static', 500 + 300 * C, 440, 300, Name || ' (' || Unit || ')' FROM Part, Gas WHERE Kind = 'data'
    UNION ALL SELECT T, 'static', 100, 440 + 60 * M, 400, M || ':00' FROM Part, Minute WHERE Kind = 'data'
    UNION ALL SELECT T, 'data', 500 + 300 * C, 440 + 60 * M, 300, M || ':00_' || Unit || '_' || Name FROM Part, Minute, Gas WHERE Kind = 'data'
    UNION ALL SELECT T, 'data', 500 + 300 * C, 260 + 60 * I, 300, List.Name || Gas.Name FROM Part JOIN List USING (Kind), Gas WHERE I >= 20
    UNION ALL SELECT T, 'static', 100, Y, 400, Label FROM Checks
    UNION ALL SELECT T, 'data', 500, Y, 600, 'Compliance.' || P || 'Date' FROM Checks
    UNION ALL SELECT T, 'static', 100, Y + 60, 400, 'Gases' FROM Checks
    UNION ALL SELECT T, 'data', 500, Y + 60, 1500, 'Compliance.' || P || '.GasNames' FROM Checks
    UNION ALL SELECT T, 'static', 500 + 300 * C, Y + 120, 300, Name || ' (' || Unit || ')' FROM Checks, Gas
    UNION ALL SELECT T, 'static', 100, Y + 180 + 60 * R, 400, Test.Name FROM Checks, Test
    UNION ALL SELECT T, 'data', 500 + 300 * C, Y + 180 + 60 * R, 300, 'Compliance.' || P || '.' || Test.Name || 'TestMeasured' || Gas.Name FROM Checks, Test, Gas)
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.' || T, Title, '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields>' || (SELECT group_concat('<DataField>' || Text || '</DataField>', '') FROM Item WHERE Item.T = Part.T AND Type = 'data') || '</DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>' || Title || '</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
' || (SELECT group_concat('  <Field><X>' || X || '</X><Y>' || Y || '</Y><Width>' || W || '</Width><Height>60</Height><Type>' || Type || '</Type><Text>' || Text || '</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>', char(10)) FROM Item WHERE Item.T = Part.T) || '
</Report>' FROM Part;
-- the source test (3040), the type the compliance report lists first: it is no part of the report; the view of a measurement prints it as the generic one
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3040', 'Source test', Culture, replace(TemplateXML, '>Measurement<', '>Source test<') FROM Report WHERE TemplateName = 'MeasureData.0';
CREATE TABLE DeletedID (TableName TEXT, DeletedKey TEXT, DeleteTime DATETIME);
