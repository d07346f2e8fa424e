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
  Special04 TEXT, Special05 TEXT, Special06 TEXT, Special07 TEXT, Special08 TEXT, Special09 TEXT, Special10 TEXT, OffsetFactorDefault TEXT, FactoryNumber TEXT, NozzleSize TEXT, SprayAngle TEXT,
  OilPressure TEXT, OperatingPressure TEXT, PipeType TEXT, PipeVolume TEXT, BoilerManufacturer TEXT, BoilerType TEXT,
  BoilerPower TEXT, BoilerPowerUnit TEXT, BoilerPowerText TEXT, FurnaceManufacturer TEXT, FurnaceType TEXT, FurnaceFuel TEXT,
  FurnaceOrderNumber TEXT, FurnaceSerialNumber TEXT, FurnacePower TEXT, FurnacePowerUnit TEXT, FurnacePowerText TEXT,
  FillupRefrigerant TEXT, FillupOil TEXT, MaxPressHigh TEXT, MaxPressLow TEXT,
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
-- gives them (<m:ss>_<unit>_<gas>), on 3030 a source test's means, deviations and decisions (only its protocol has them); the pre- and post-test
-- (3041) and the repeatability and stability checks (3045, 3047) a source test links; its results (3031-3034 by equipment) and its site (3042)
-- Each layout is written once and the parts that share it are made from it. Their fields are all 60 high, on page 1 in the standard font,
-- which the UPDATE after them writes out as Report design does. The recorded data of a calibration test (3046, 3048):
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3046', 'Linearity test', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Linearity test</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Type>data</Type><Text>Compliance.StartDate</Text></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Type>data</Type><Text>Compliance.StopDate</Text></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Type>data</Type><Text>MeasurementInstrument</Text></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>1:00_%_O2</Text></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>2:00_%_O2</Text></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Type>data</Type><Text>3:00_%_O2</Text></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Type>data</Type><Text>4:00_%_O2</Text></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Type>data</Type><Text>5:00_%_O2</Text></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Type>data</Type><Text>6:00_%_O2</Text></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Type>data</Type><Text>7:00_%_O2</Text></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Type>data</Type><Text>8:00_%_O2</Text></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Type>data</Type><Text>9:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>10:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>11:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>12:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Type>data</Type><Text>13:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Type>data</Type><Text>14:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Type>data</Type><Text>15:00_%_O2</Text></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Type>data</Type><Text>16:00_%_O2</Text></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>1:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>2:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Type>data</Type><Text>3:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Type>data</Type><Text>4:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Type>data</Type><Text>5:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Type>data</Type><Text>6:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Type>data</Type><Text>7:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Type>data</Type><Text>8:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Type>data</Type><Text>9:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>10:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>11:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>12:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Type>data</Type><Text>13:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Type>data</Type><Text>14:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Type>data</Type><Text>15:00_ppm_CO</Text></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Type>data</Type><Text>16:00_ppm_CO</Text></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Type>data</Type><Text>Compliance.StartTime</Text></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Type>data</Type><Text>Compliance.StopTime</Text></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Type>data</Type><Text>MeasurementSerialNumber</Text></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>1:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>2:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Type>data</Type><Text>3:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Type>data</Type><Text>4:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Type>data</Type><Text>5:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Type>data</Type><Text>6:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Type>data</Type><Text>7:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Type>data</Type><Text>8:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Type>data</Type><Text>9:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>10:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>11:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>12:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Type>data</Type><Text>13:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Type>data</Type><Text>14:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Type>data</Type><Text>15:00_ppm_NO</Text></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Type>data</Type><Text>16:00_ppm_NO</Text></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>1:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>2:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Type>data</Type><Text>3:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Type>data</Type><Text>4:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Type>data</Type><Text>5:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Type>data</Type><Text>6:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Type>data</Type><Text>7:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Type>data</Type><Text>8:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Type>data</Type><Text>9:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>10:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>11:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>12:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Type>data</Type><Text>13:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Type>data</Type><Text>14:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Type>data</Type><Text>15:00_ppm_NO2</Text></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Type>data</Type><Text>16:00_ppm_NO2</Text></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Type>static</Type><Text>Start</Text></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Type>static</Type><Text>Stop</Text></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Type>static</Type><Text>Instrument</Text></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Type>static</Type><Text>Time</Text></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Type>static</Type><Text>1:00</Text></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Type>static</Type><Text>2:00</Text></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Type>static</Type><Text>3:00</Text></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Type>static</Type><Text>4:00</Text></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Type>static</Type><Text>5:00</Text></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Type>static</Type><Text>6:00</Text></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Type>static</Type><Text>7:00</Text></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Type>static</Type><Text>8:00</Text></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Type>static</Type><Text>9:00</Text></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Type>static</Type><Text>10:00</Text></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Type>static</Type><Text>11:00</Text></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Type>static</Type><Text>12:00</Text></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Type>static</Type><Text>13:00</Text></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Type>static</Type><Text>14:00</Text></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Type>static</Type><Text>15:00</Text></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Type>static</Type><Text>16:00</Text></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Type>static</Type><Text>O2 (%)</Text></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Type>static</Type><Text>CO (ppm)</Text></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Type>static</Type><Text>NO (ppm)</Text></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Type>static</Type><Text>NO2 (ppm)</Text></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3048', 'Bias test', Culture, replace(TemplateXML, '>Linearity test<', '>Bias test<') FROM Report WHERE TemplateName = 'MeasureData.3046';
-- a source test's recorded data (3030) adds its means, deviations and decisions; the repeatability test (3045) the repeatability check a source
-- test links, the stability test (3047) likewise the stability check
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3030', 'Recorded data', Culture, replace(replace(replace(TemplateXML, '>Linearity test<', '>Recorded data<'),
  '<DataField>Compliance.StartDate<', '<DataField>Compliance.DecisionCO</DataField><DataField>Compliance.DecisionNO</DataField><DataField>Compliance.DecisionNO2</DataField><DataField>Compliance.DecisionO2</DataField><DataField>Compliance.DevCO</DataField><DataField>Compliance.DevNO</DataField><DataField>Compliance.DevNO2</DataField><DataField>Compliance.DevO2</DataField><DataField>Compliance.MeanCO</DataField><DataField>Compliance.MeanNO</DataField><DataField>Compliance.MeanNO2</DataField><DataField>Compliance.MeanO2</DataField><DataField>Compliance.StartDate<'),
  '</Report>', '  <Field><X>500</X><Y>1460</Y><Width>300</Width><Type>data</Type><Text>Compliance.MeanO2</Text></Field>
  <Field><X>500</X><Y>1520</Y><Width>300</Width><Type>data</Type><Text>Compliance.DevO2</Text></Field>
  <Field><X>500</X><Y>1580</Y><Width>300</Width><Type>data</Type><Text>Compliance.DecisionO2</Text></Field>
  <Field><X>800</X><Y>1460</Y><Width>300</Width><Type>data</Type><Text>Compliance.MeanCO</Text></Field>
  <Field><X>800</X><Y>1520</Y><Width>300</Width><Type>data</Type><Text>Compliance.DevCO</Text></Field>
  <Field><X>800</X><Y>1580</Y><Width>300</Width><Type>data</Type><Text>Compliance.DecisionCO</Text></Field>
  <Field><X>1100</X><Y>1460</Y><Width>300</Width><Type>data</Type><Text>Compliance.MeanNO</Text></Field>
  <Field><X>1100</X><Y>1520</Y><Width>300</Width><Type>data</Type><Text>Compliance.DevNO</Text></Field>
  <Field><X>1100</X><Y>1580</Y><Width>300</Width><Type>data</Type><Text>Compliance.DecisionNO</Text></Field>
  <Field><X>1400</X><Y>1460</Y><Width>300</Width><Type>data</Type><Text>Compliance.MeanNO2</Text></Field>
  <Field><X>1400</X><Y>1520</Y><Width>300</Width><Type>data</Type><Text>Compliance.DevNO2</Text></Field>
  <Field><X>1400</X><Y>1580</Y><Width>300</Width><Type>data</Type><Text>Compliance.DecisionNO2</Text></Field>
  <Field><X>100</X><Y>1460</Y><Width>400</Width><Type>static</Type><Text>Mean</Text></Field>
  <Field><X>100</X><Y>1520</Y><Width>400</Width><Type>static</Type><Text>Deviation</Text></Field>
  <Field><X>100</X><Y>1580</Y><Width>400</Width><Type>static</Type><Text>Decision</Text></Field>
</Report>') FROM Report WHERE TemplateName = 'MeasureData.3046';
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3045', 'Repeatability test', Culture, replace(replace(replace(TemplateXML, '>Linearity test<', '>Repeatability test<'),
  '<DataField>Compliance.StartDate<', '<DataField>Compliance.RepeatabilityCheck.GasNames</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheckDate</DataField><DataField>Compliance.StartDate<'),
  '</Report>', '  <Field><X>500</X><Y>1780</Y><Width>600</Width><Type>data</Type><Text>Compliance.RepeatabilityCheckDate</Text></Field>
  <Field><X>500</X><Y>1840</Y><Width>1500</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.GasNames</Text></Field>
  <Field><X>500</X><Y>1960</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>2020</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>2080</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredO2</Text></Field>
  <Field><X>800</X><Y>1960</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>2020</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>2080</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredCO</Text></Field>
  <Field><X>1100</X><Y>1960</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>2020</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>2080</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO</Text></Field>
  <Field><X>1400</X><Y>1960</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>2020</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>2080</Y><Width>300</Width><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO2</Text></Field>
  <Field><X>100</X><Y>1780</Y><Width>400</Width><Type>static</Type><Text>Repeatability check</Text></Field>
  <Field><X>100</X><Y>1840</Y><Width>400</Width><Type>static</Type><Text>Gases</Text></Field>
  <Field><X>100</X><Y>1960</Y><Width>400</Width><Type>static</Type><Text>Zero</Text></Field>
  <Field><X>100</X><Y>2020</Y><Width>400</Width><Type>static</Type><Text>Span</Text></Field>
  <Field><X>100</X><Y>2080</Y><Width>400</Width><Type>static</Type><Text>Interference</Text></Field>
  <Field><X>500</X><Y>1900</Y><Width>300</Width><Type>static</Type><Text>O2 (%)</Text></Field>
  <Field><X>800</X><Y>1900</Y><Width>300</Width><Type>static</Type><Text>CO (ppm)</Text></Field>
  <Field><X>1100</X><Y>1900</Y><Width>300</Width><Type>static</Type><Text>NO (ppm)</Text></Field>
  <Field><X>1400</X><Y>1900</Y><Width>300</Width><Type>static</Type><Text>NO2 (ppm)</Text></Field>
</Report>') FROM Report WHERE TemplateName = 'MeasureData.3046';
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3047', 'Stability test', Culture, replace(TemplateXML, 'Repeatability', 'Stability') FROM Report WHERE TemplateName = 'MeasureData.3045';
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3041', 'Pre-calibration', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.PostCheck.GasNames</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.PostCheckDate</DataField><DataField>Compliance.PreCheck.GasNames</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.PreCheckDate</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Pre-calibration</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>600</Width><Type>data</Type><Text>Compliance.PreCheckDate</Text></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Type>data</Type><Text>Compliance.PreCheck.GasNames</Text></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>860</Y><Width>600</Width><Type>data</Type><Text>Compliance.PostCheckDate</Text></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Type>data</Type><Text>Compliance.PostCheck.GasNames</Text></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredO2</Text></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredO2</Text></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredCO</Text></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredCO</Text></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredNO</Text></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredNO</Text></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredNO2</Text></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredNO2</Text></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Type>static</Type><Text>Pre-test</Text></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Type>static</Type><Text>Gases</Text></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Type>static</Type><Text>Zero</Text></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Type>static</Type><Text>Span</Text></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Type>static</Type><Text>Interference</Text></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Type>static</Type><Text>Post-test</Text></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Type>static</Type><Text>Gases</Text></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Type>static</Type><Text>Zero</Text></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Type>static</Type><Text>Span</Text></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Type>static</Type><Text>Interference</Text></Field>
  <Field><X>500</X><Y>380</Y><Width>300</Width><Type>static</Type><Text>O2 (%)</Text></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Type>static</Type><Text>O2 (%)</Text></Field>
  <Field><X>800</X><Y>380</Y><Width>300</Width><Type>static</Type><Text>CO (ppm)</Text></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Type>static</Type><Text>CO (ppm)</Text></Field>
  <Field><X>1100</X><Y>380</Y><Width>300</Width><Type>static</Type><Text>NO (ppm)</Text></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Type>static</Type><Text>NO (ppm)</Text></Field>
  <Field><X>1400</X><Y>380</Y><Width>300</Width><Type>static</Type><Text>NO2 (ppm)</Text></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Type>static</Type><Text>NO2 (ppm)</Text></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3031', 'Test results: boilers', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.Above90Percent</DataField><DataField>Compliance.CO_GM_HP_HRS</DataField><DataField>Compliance.CO_LB_HR</DataField><DataField>Compliance.CO_LB_MMBTU</DataField><DataField>Compliance.CorrCO</DataField><DataField>Compliance.CorrNO</DataField><DataField>Compliance.CorrNO2</DataField><DataField>Compliance.CorrNOx</DataField><DataField>Compliance.CorrO2</DataField><DataField>Compliance.EngineHorsepower</DataField><DataField>Compliance.NOX_GM_HP_HRS</DataField><DataField>Compliance.NOX_LB_HR</DataField><DataField>Compliance.NOX_LB_MMBTU</DataField><DataField>Compliance.TestDate</DataField><DataField>SystemComplEquipmentText</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Test results: boilers</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Type>data</Type><Text>Compliance.TestDate</Text></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentText</Text></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Type>data</Type><Text>Compliance.Above90Percent</Text></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CorrO2</Text></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CorrCO</Text></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CorrNO</Text></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CorrNO2</Text></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CorrNOx</Text></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Type>data</Type><Text>Compliance.NOX_LB_MMBTU</Text></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CO_LB_MMBTU</Text></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Type>data</Type><Text>Compliance.NOX_LB_HR</Text></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CO_LB_HR</Text></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Type>data</Type><Text>Compliance.NOX_GM_HP_HRS</Text></Field>
  <Field><X>500</X><Y>1040</Y><Width>1500</Width><Type>data</Type><Text>Compliance.CO_GM_HP_HRS</Text></Field>
  <Field><X>500</X><Y>1100</Y><Width>1500</Width><Type>data</Type><Text>Compliance.EngineHorsepower</Text></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Type>static</Type><Text>Test date</Text></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Type>static</Type><Text>Equipment</Text></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Type>static</Type><Text>90 % of permit load</Text></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Type>static</Type><Text>O2 corrected (%)</Text></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Type>static</Type><Text>CO corrected (ppm)</Text></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Type>static</Type><Text>NO corrected (ppm)</Text></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Type>static</Type><Text>NO2 corrected (ppm)</Text></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Type>static</Type><Text>NOx corrected (ppm)</Text></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Type>static</Type><Text>NOx (lb/MMBtu)</Text></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Type>static</Type><Text>CO (lb/MMBtu)</Text></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Type>static</Type><Text>NOx (lb/hr)</Text></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Type>static</Type><Text>CO (lb/hr)</Text></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Type>static</Type><Text>NOx (g/hp-hr)</Text></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Type>static</Type><Text>CO (g/hp-hr)</Text></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Type>static</Type><Text>Engine horsepower</Text></Field>
</Report>');
WITH Part(T, Title) AS (VALUES (3032, 'Test results: water heaters'), (3033, 'Test results: special heaters'), (3034, 'Test results: hot air generators and radiators'))
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.' || T, Title, Culture, replace(TemplateXML, '>Test results: boilers<', '>' || Title || '<') FROM Report, Part WHERE TemplateName = 'MeasureData.3031';
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3042', 'Site information', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>CustomerLastName</DataField><DataField>SystemCity</DataField><DataField>SystemComplDescription</DataField><DataField>SystemComplEquipmentId</DataField><DataField>SystemComplEquipmentManufacturer</DataField><DataField>SystemComplEquipmentModel</DataField><DataField>SystemComplEquipmentPermitNo</DataField><DataField>SystemComplEquipmentSerial</DataField><DataField>SystemComplEquipmentText</DataField><DataField>SystemComplFuelName</DataField><DataField>SystemComplSicNaics</DataField><DataField>SystemIdentifier</DataField><DataField>SystemStreet</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Site information</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Type>data</Type><Text>CustomerLastName</Text></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Type>data</Type><Text>SystemIdentifier</Text></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Type>data</Type><Text>SystemStreet</Text></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Type>data</Type><Text>SystemCity</Text></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Type>data</Type><Text>SystemComplDescription</Text></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Type>data</Type><Text>SystemComplSicNaics</Text></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentText</Text></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentId</Text></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentManufacturer</Text></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentModel</Text></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentSerial</Text></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Type>data</Type><Text>SystemComplEquipmentPermitNo</Text></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Type>data</Type><Text>SystemComplFuelName</Text></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Type>static</Type><Text>Customer</Text></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Type>static</Type><Text>Site</Text></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Type>static</Type><Text>Street</Text></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Type>static</Type><Text>City</Text></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Type>static</Type><Text>Description</Text></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Type>static</Type><Text>SIC/NAICS</Text></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Type>static</Type><Text>Equipment</Text></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Type>static</Type><Text>Equipment ID</Text></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Type>static</Type><Text>Manufacturer</Text></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Type>static</Type><Text>Model</Text></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Type>static</Type><Text>Serial number</Text></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Type>static</Type><Text>Permit number</Text></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Type>static</Type><Text>Fuel</Text></Field>
</Report>');
UPDATE Report SET TemplateXML = replace(replace(TemplateXML, '</Width><Type>', '</Width><Height>60</Height><Type>'),
  '</Text></Field>', '</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>') WHERE TemplateName BETWEEN 'MeasureData.3030' AND 'MeasureData.3048';
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3040', 'Source test', Culture, replace(TemplateXML, '>Measurement<', '>Source test<') FROM Report WHERE TemplateName = 'MeasureData.0';
-- the cooling system's measurement print (019 ModulDetailsSystem's measurement print tab, program type easyKool): per protocol kind its label,
-- the dates of the first, middle and last reading and per quantity its label, unit and the three values (the leak test's difference after
-- them), all fields the print fills; each row laid out once (label, unit, three readings, difference), superheating and subcooling alike
WITH K(Kind, Y) AS (VALUES ('LeakTest', 240), ('Evacuation', 540), ('Pressures', 900), ('Superheating', 1320), ('Subcooling', 1740), ('Temperatures', 2160)),
  S(N, Label, Name) AS (VALUES (1, 'Print.PressurePabs', 'Pressure'), (2, 'Print.Temperature', 'Temp1'), (3, 'Print.ActualTemperature', 'Temp2'), (4, 'Print.Difference', 'Temp3')),
  Q(Kind, N, Label, Name, Diff) AS (VALUES ('LeakTest', 1, 'Print.PressurePabs', 'Pressure', 1), ('LeakTest', 2, 'Print.Temperature', 'Temp', 1),
    ('Evacuation', 1, 'Print.PressurePabs', 'Pressure', 0), ('Evacuation', 2, 'Print.AmbientTemperature', 'Temperature', 0), ('Evacuation', 3, 'Print.toWater', 'TempH2O', 0),
    ('Pressures', 1, 'Print.MeasurePointBlue', 'Po', 0), ('Pressures', 2, 'Print.MeasurePointRed', 'Pc', 0), ('Pressures', 3, 'Print.MeasurePointBlue', 'To', 0),
    ('Pressures', 4, 'Print.MeasurePointRed', 'Tc', 0), ('Temperatures', 1, 'Print.Temperature', '', 0)
    UNION ALL SELECT Kind, N, Label, Name, 0 FROM S, K WHERE Kind IN ('Superheating', 'Subcooling')),
  R(Y, L, U, F, D) AS (SELECT Y, 'Print.' || Kind, '', '', '' FROM K
    UNION ALL SELECT Y + 60, 'Print.DateTime', '', Kind || 'Date', CASE Kind WHEN 'LeakTest' THEN 'Print.Difference' ELSE '' END FROM K
    UNION ALL SELECT Y + 60 + 60 * N, Label, Kind || Name || 'Unit', Kind || Name || 'Val', CASE Diff WHEN 1 THEN Kind || Name || 'Diff' ELSE '' END FROM K JOIN Q USING (Kind)),
  C(Y, X, W, T) AS (SELECT Y, 100, 420, L FROM R UNION ALL SELECT Y, 520, 100, U FROM R WHERE U <> ''
    UNION ALL SELECT Y, 620, 420, F || '1' FROM R WHERE F <> '' UNION ALL SELECT Y, 1040, 420, F || '2' FROM R WHERE F <> ''
    UNION ALL SELECT Y, 1460, 420, F || '3' FROM R WHERE F <> '' UNION ALL SELECT Y, 1880, 210, D FROM R WHERE D <> '')
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.5998', 'Refrigeration measurement protocol', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields>' || (SELECT group_concat('<DataField>' || T || '</DataField>', '') FROM (SELECT DISTINCT T FROM C ORDER BY T)) || '</DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Refrigeration measurement protocol</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
' || group_concat('  <Field><X>' || X || '</X><Y>' || Y || '</Y><Width>' || W || '</Width><Height>60</Height><Type>data</Type><Text>' || T || '</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>', char(10)) || '
</Report>' FROM C;
CREATE TABLE DeletedID (TableName TEXT, DeletedKey TEXT, DeleteTime DATETIME);
