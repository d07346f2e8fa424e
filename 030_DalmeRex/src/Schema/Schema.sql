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
-- gives them (<m:ss>_<unit>_<gas>), on 3030 a source test's means, deviations and decisions (only its protocol has them); the pre- and post-test
-- (3041) and the repeatability and stability checks (3045, 3047) a source test links; its results (3031-3034 by equipment) and its site (3042)
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3030', 'Recorded data', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.DecisionCO</DataField><DataField>Compliance.DecisionNO</DataField><DataField>Compliance.DecisionNO2</DataField><DataField>Compliance.DecisionO2</DataField><DataField>Compliance.DevCO</DataField><DataField>Compliance.DevNO</DataField><DataField>Compliance.DevNO2</DataField><DataField>Compliance.DevO2</DataField><DataField>Compliance.MeanCO</DataField><DataField>Compliance.MeanNO</DataField><DataField>Compliance.MeanNO2</DataField><DataField>Compliance.MeanO2</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Recorded data</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>MeasurementInstrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>MeasurementSerialNumber</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Start</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stop</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Instrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Time</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>1:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>2:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>3:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>4:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>5:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>6:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>7:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>8:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>9:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>10:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>11:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>12:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>13:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>14:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>15:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>16:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1460</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.MeanO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1520</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DevO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1580</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DecisionO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1460</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.MeanCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1520</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DevCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1580</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DecisionCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1460</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.MeanNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1520</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DevNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1580</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DecisionNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1460</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.MeanNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1520</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DevNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1580</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.DecisionNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1460</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Mean</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1520</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Deviation</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1580</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Decision</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3045', 'Repeatability test', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.RepeatabilityCheck.GasNames</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.RepeatabilityCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.RepeatabilityCheckDate</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Repeatability test</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>MeasurementInstrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>MeasurementSerialNumber</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Start</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stop</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Instrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Time</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>1:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>2:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>3:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>4:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>5:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>6:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>7:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>8:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>9:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>10:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>11:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>12:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>13:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>14:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>15:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>16:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1780</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheckDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1840</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.GasNames</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.ZeroTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.SpanTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.RepeatabilityCheck.InterferenceTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1780</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Repeatability check</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1840</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Gases</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1960</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Zero</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>2020</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Span</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>2080</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Interference</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3046', 'Linearity test', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Linearity test</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>MeasurementInstrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>MeasurementSerialNumber</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Start</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stop</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Instrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Time</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>1:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>2:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>3:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>4:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>5:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>6:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>7:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>8:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>9:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>10:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>11:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>12:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>13:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>14:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>15:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>16:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3047', 'Stability test', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.StabilityCheck.GasNames</DataField><DataField>Compliance.StabilityCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.StabilityCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.StabilityCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.StabilityCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.StabilityCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.StabilityCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.StabilityCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.StabilityCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.StabilityCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.StabilityCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.StabilityCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.StabilityCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.StabilityCheckDate</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Stability test</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>MeasurementInstrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>MeasurementSerialNumber</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Start</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stop</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Instrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Time</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>1:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>2:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>3:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>4:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>5:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>6:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>7:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>8:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>9:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>10:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>11:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>12:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>13:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>14:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>15:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>16:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1780</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheckDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1840</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.GasNames</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.ZeroTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.SpanTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.InterferenceTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.ZeroTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.SpanTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.InterferenceTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.ZeroTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.SpanTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.InterferenceTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1960</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.ZeroTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>2020</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.SpanTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>2080</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.StabilityCheck.InterferenceTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1780</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stability check</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1840</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Gases</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1960</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Zero</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>2020</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Span</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>2080</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Interference</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1900</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3048', 'Bias test', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>10:00_%_O2</DataField><DataField>10:00_ppm_CO</DataField><DataField>10:00_ppm_NO</DataField><DataField>10:00_ppm_NO2</DataField><DataField>11:00_%_O2</DataField><DataField>11:00_ppm_CO</DataField><DataField>11:00_ppm_NO</DataField><DataField>11:00_ppm_NO2</DataField><DataField>12:00_%_O2</DataField><DataField>12:00_ppm_CO</DataField><DataField>12:00_ppm_NO</DataField><DataField>12:00_ppm_NO2</DataField><DataField>13:00_%_O2</DataField><DataField>13:00_ppm_CO</DataField><DataField>13:00_ppm_NO</DataField><DataField>13:00_ppm_NO2</DataField><DataField>14:00_%_O2</DataField><DataField>14:00_ppm_CO</DataField><DataField>14:00_ppm_NO</DataField><DataField>14:00_ppm_NO2</DataField><DataField>15:00_%_O2</DataField><DataField>15:00_ppm_CO</DataField><DataField>15:00_ppm_NO</DataField><DataField>15:00_ppm_NO2</DataField><DataField>16:00_%_O2</DataField><DataField>16:00_ppm_CO</DataField><DataField>16:00_ppm_NO</DataField><DataField>16:00_ppm_NO2</DataField><DataField>1:00_%_O2</DataField><DataField>1:00_ppm_CO</DataField><DataField>1:00_ppm_NO</DataField><DataField>1:00_ppm_NO2</DataField><DataField>2:00_%_O2</DataField><DataField>2:00_ppm_CO</DataField><DataField>2:00_ppm_NO</DataField><DataField>2:00_ppm_NO2</DataField><DataField>3:00_%_O2</DataField><DataField>3:00_ppm_CO</DataField><DataField>3:00_ppm_NO</DataField><DataField>3:00_ppm_NO2</DataField><DataField>4:00_%_O2</DataField><DataField>4:00_ppm_CO</DataField><DataField>4:00_ppm_NO</DataField><DataField>4:00_ppm_NO2</DataField><DataField>5:00_%_O2</DataField><DataField>5:00_ppm_CO</DataField><DataField>5:00_ppm_NO</DataField><DataField>5:00_ppm_NO2</DataField><DataField>6:00_%_O2</DataField><DataField>6:00_ppm_CO</DataField><DataField>6:00_ppm_NO</DataField><DataField>6:00_ppm_NO2</DataField><DataField>7:00_%_O2</DataField><DataField>7:00_ppm_CO</DataField><DataField>7:00_ppm_NO</DataField><DataField>7:00_ppm_NO2</DataField><DataField>8:00_%_O2</DataField><DataField>8:00_ppm_CO</DataField><DataField>8:00_ppm_NO</DataField><DataField>8:00_ppm_NO2</DataField><DataField>9:00_%_O2</DataField><DataField>9:00_ppm_CO</DataField><DataField>9:00_ppm_NO</DataField><DataField>9:00_ppm_NO2</DataField><DataField>Compliance.StartDate</DataField><DataField>Compliance.StartTime</DataField><DataField>Compliance.StopDate</DataField><DataField>Compliance.StopTime</DataField><DataField>MeasurementInstrument</DataField><DataField>MeasurementSerialNumber</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Bias test</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>data</Type><Text>MeasurementInstrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_%_O2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_CO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StartTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>320</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.StopTime</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>900</X><Y>380</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>MeasurementSerialNumber</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>1:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>2:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>620</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>3:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>680</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>4:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>740</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>5:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>800</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>6:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>860</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>7:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>920</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>8:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>9:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>10:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>11:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>12:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1220</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>13:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1280</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>14:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1340</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>15:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1400</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>16:00_ppm_NO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Start</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Stop</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Instrument</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Time</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>1:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>2:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>3:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>4:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>5:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>6:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>7:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>8:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>9:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>10:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>11:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>12:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1220</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>13:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1280</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>14:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1340</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>15:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1400</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>16:00</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3041', 'Pre-calibration', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.PostCheck.GasNames</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.PostCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.PostCheckDate</DataField><DataField>Compliance.PreCheck.GasNames</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredCO</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredNO</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.InterferenceTestMeasuredO2</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredCO</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredNO</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.SpanTestMeasuredO2</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredCO</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredNO</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredNO2</DataField><DataField>Compliance.PreCheck.ZeroTestMeasuredO2</DataField><DataField>Compliance.PreCheckDate</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Pre-calibration</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheckDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.GasNames</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>600</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheckDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.GasNames</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>440</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.ZeroTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>500</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.SpanTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>560</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PreCheck.InterferenceTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1040</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.ZeroTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1100</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.SpanTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>1160</Y><Width>300</Width><Height>60</Height><Type>data</Type><Text>Compliance.PostCheck.InterferenceTestMeasuredNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Pre-test</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Gases</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Zero</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Span</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Interference</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Post-test</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Gases</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Zero</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Span</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1160</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Interference</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>O2 (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>380</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>800</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>CO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>380</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1100</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>380</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>1400</X><Y>980</Y><Width>300</Width><Height>60</Height><Type>static</Type><Text>NO2 (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3031', 'Test results: boilers', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.Above90Percent</DataField><DataField>Compliance.CO_GM_HP_HRS</DataField><DataField>Compliance.CO_LB_HR</DataField><DataField>Compliance.CO_LB_MMBTU</DataField><DataField>Compliance.CorrCO</DataField><DataField>Compliance.CorrNO</DataField><DataField>Compliance.CorrNO2</DataField><DataField>Compliance.CorrNOx</DataField><DataField>Compliance.CorrO2</DataField><DataField>Compliance.EngineHorsepower</DataField><DataField>Compliance.NOX_GM_HP_HRS</DataField><DataField>Compliance.NOX_LB_HR</DataField><DataField>Compliance.NOX_LB_MMBTU</DataField><DataField>Compliance.TestDate</DataField><DataField>SystemComplEquipmentText</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Test results: boilers</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.TestDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.Above90Percent</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNOx</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.EngineHorsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Test date</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>90 % of permit load</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>O2 corrected (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO2 corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Engine horsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3032', 'Test results: water heaters', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.Above90Percent</DataField><DataField>Compliance.CO_GM_HP_HRS</DataField><DataField>Compliance.CO_LB_HR</DataField><DataField>Compliance.CO_LB_MMBTU</DataField><DataField>Compliance.CorrCO</DataField><DataField>Compliance.CorrNO</DataField><DataField>Compliance.CorrNO2</DataField><DataField>Compliance.CorrNOx</DataField><DataField>Compliance.CorrO2</DataField><DataField>Compliance.EngineHorsepower</DataField><DataField>Compliance.NOX_GM_HP_HRS</DataField><DataField>Compliance.NOX_LB_HR</DataField><DataField>Compliance.NOX_LB_MMBTU</DataField><DataField>Compliance.TestDate</DataField><DataField>SystemComplEquipmentText</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Test results: water heaters</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.TestDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.Above90Percent</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNOx</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.EngineHorsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Test date</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>90 % of permit load</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>O2 corrected (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO2 corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Engine horsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3033', 'Test results: special heaters', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.Above90Percent</DataField><DataField>Compliance.CO_GM_HP_HRS</DataField><DataField>Compliance.CO_LB_HR</DataField><DataField>Compliance.CO_LB_MMBTU</DataField><DataField>Compliance.CorrCO</DataField><DataField>Compliance.CorrNO</DataField><DataField>Compliance.CorrNO2</DataField><DataField>Compliance.CorrNOx</DataField><DataField>Compliance.CorrO2</DataField><DataField>Compliance.EngineHorsepower</DataField><DataField>Compliance.NOX_GM_HP_HRS</DataField><DataField>Compliance.NOX_LB_HR</DataField><DataField>Compliance.NOX_LB_MMBTU</DataField><DataField>Compliance.TestDate</DataField><DataField>SystemComplEquipmentText</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Test results: special heaters</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.TestDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.Above90Percent</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNOx</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.EngineHorsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Test date</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>90 % of permit load</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>O2 corrected (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO2 corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Engine horsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3034', 'Test results: hot air generators and radiators', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>Compliance.Above90Percent</DataField><DataField>Compliance.CO_GM_HP_HRS</DataField><DataField>Compliance.CO_LB_HR</DataField><DataField>Compliance.CO_LB_MMBTU</DataField><DataField>Compliance.CorrCO</DataField><DataField>Compliance.CorrNO</DataField><DataField>Compliance.CorrNO2</DataField><DataField>Compliance.CorrNOx</DataField><DataField>Compliance.CorrO2</DataField><DataField>Compliance.EngineHorsepower</DataField><DataField>Compliance.NOX_GM_HP_HRS</DataField><DataField>Compliance.NOX_LB_HR</DataField><DataField>Compliance.NOX_LB_MMBTU</DataField><DataField>Compliance.TestDate</DataField><DataField>SystemComplEquipmentText</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Test results: hot air generators and radiators</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.TestDate</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.Above90Percent</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrCO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNO2</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CorrNOx</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_MMBTU</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_LB_HR</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.NOX_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1040</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.CO_GM_HP_HRS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>1100</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>Compliance.EngineHorsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Test date</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>90 % of permit load</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>O2 corrected (%)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NO2 corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx corrected (ppm)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/MMBtu)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (lb/hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>NOx (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1040</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>CO (g/hp-hr)</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>1100</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Engine horsepower</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) VALUES ('MeasureData.3042', 'Site information', '1033', '<Report>
  <Page><Pages>1</Pages><Height>2970</Height><Width>2100</Width><Grid>40</Grid><Zoom>100</Zoom><FontName>Arial</FontName><FontSize>9</FontSize></Page>
  <DatabaseFields><DataField>CustomerLastName</DataField><DataField>SystemCity</DataField><DataField>SystemComplDescription</DataField><DataField>SystemComplEquipmentId</DataField><DataField>SystemComplEquipmentManufacturer</DataField><DataField>SystemComplEquipmentModel</DataField><DataField>SystemComplEquipmentPermitNo</DataField><DataField>SystemComplEquipmentSerial</DataField><DataField>SystemComplEquipmentText</DataField><DataField>SystemComplFuelName</DataField><DataField>SystemComplSicNaics</DataField><DataField>SystemIdentifier</DataField><DataField>SystemStreet</DataField></DatabaseFields>
  <Field><X>100</X><Y>100</Y><Width>1900</Width><Height>80</Height><Type>static</Type><Text>Site information</Text><PageNumber>1</PageNumber><FontType>special</FontType><FontName>Arial</FontName><FontSize>16</FontSize><Bold>true</Bold></Field>
  <Field><X>500</X><Y>260</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>CustomerLastName</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>320</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemIdentifier</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>380</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemStreet</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>440</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemCity</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>500</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplDescription</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>560</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplSicNaics</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>620</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentText</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>680</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentId</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>740</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentManufacturer</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>800</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentModel</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>860</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentSerial</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>920</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplEquipmentPermitNo</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>500</X><Y>980</Y><Width>1500</Width><Height>60</Height><Type>data</Type><Text>SystemComplFuelName</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>260</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Customer</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>320</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Site</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>380</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Street</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>440</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>City</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>500</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Description</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>560</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>SIC/NAICS</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>620</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>680</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Equipment ID</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>740</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Manufacturer</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>800</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Model</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>860</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Serial number</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>920</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Permit number</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
  <Field><X>100</X><Y>980</Y><Width>400</Width><Height>60</Height><Type>static</Type><Text>Fuel</Text><PageNumber>1</PageNumber><FontType>standard</FontType></Field>
</Report>');
-- the source test (3040), the type the compliance report lists first: it is no part of the report; the view of a measurement prints it as the generic one
INSERT INTO Report (TemplateName, Description, Culture, TemplateXML) SELECT 'MeasureData.3040', 'Source test', Culture, replace(TemplateXML, '>Measurement<', '>Source test<') FROM Report WHERE TemplateName = 'MeasureData.0';
CREATE TABLE DeletedID (TableName TEXT, DeletedKey TEXT, DeleteTime DATETIME);
