-- The plug-in's own tables, named as their [Table] attributes say.
CREATE TABLE IF NOT EXISTS `DonorProtocol` (
  `DonorProtocolID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `examination` (
  `ExaminationID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `DocumentID` INT NOT NULL,
  `BP` TEXT NULL,
  `Pulse` TEXT NULL,
  `Temperature` TEXT NULL,
  `OtherNeuroFindings` TEXT NULL,
  `CardiacExamNormal` BOOLEAN NOT NULL,
  `CardiacExam` TEXT NULL,
  `RecentBruisTraumaPresent` BOOLEAN NOT NULL,
  `OtherRelFindings` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `medicalhisotry` (
  `MedicalHisotryID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `DocumentID` INT NOT NULL,
  `ChiefComplaint` TEXT NULL,
  `Aphasia` BOOLEAN NOT NULL,
  `Dysarthria` BOOLEAN NOT NULL,
  `NeglectExtinction` BOOLEAN NOT NULL,
  `CognitiveChanges` BOOLEAN NOT NULL,
  `WeakArm` BOOLEAN NOT NULL,
  `WeakFace` BOOLEAN NOT NULL,
  `WeakLeg` BOOLEAN NOT NULL,
  `SenseLossHemibody` BOOLEAN NOT NULL,
  `SenseLossPartial` BOOLEAN NOT NULL,
  `VisualLossMonocular` BOOLEAN NOT NULL,
  `VisualLossBinocular` BOOLEAN NOT NULL,
  `SideOfSymptRight` BOOLEAN NOT NULL,
  `SideOfSymptLeft` BOOLEAN NOT NULL,
  `SideOfSymptNA` BOOLEAN NOT NULL,
  `AntiplateletASA` BOOLEAN NOT NULL,
  `AntiplateletClopidogrel` BOOLEAN NOT NULL,
  `AntiplateletDipyridamole` BOOLEAN NOT NULL,
  `AntiplateletOther` BOOLEAN NOT NULL,
  `AnticoagulantWarfarin` BOOLEAN NOT NULL,
  `AnticoagulantLMWH` BOOLEAN NOT NULL,
  `AnticoagulantDabigatran` BOOLEAN NOT NULL,
  `AnticoagulantRivaroxaban` BOOLEAN NOT NULL,
  `AnticoagulantApixaban` BOOLEAN NOT NULL,
  `AnticoagulantOther` BOOLEAN NOT NULL,
  `Antihypertensive` TEXT NULL,
  `StaticCholest` TEXT NULL,
  `Antidiabetic` TEXT NULL,
  `OCPHormoneReplacement` BOOLEAN NOT NULL,
  `Allergies` TEXT NULL,
  `OtherMeds` TEXT NULL,
  `VascRskFactPastStroke` BOOLEAN NOT NULL,
  `VascRskFactPastMICoronDis` BOOLEAN NOT NULL,
  `VascRskFactHTN` BOOLEAN NOT NULL,
  `VascRskFactDyslipidemia` BOOLEAN NOT NULL,
  `VascRskFactDiabetes` BOOLEAN NOT NULL,
  `VascRskFactSmoking` BOOLEAN NOT NULL,
  `VascRskFactAtrialFib` BOOLEAN NOT NULL,
  `VascRskFactValvHrtDis` BOOLEAN NOT NULL,
  `VascRskFactPeriphVascDis` BOOLEAN NOT NULL,
  `VascRskFactRecNeckTraum` BOOLEAN NOT NULL,
  `VascRskFactCurOCPHormone` BOOLEAN NOT NULL,
  `VascRskFactMigraineWithAura` BOOLEAN NOT NULL,
  `PotConfSeizureHistory` BOOLEAN NOT NULL,
  `PotConfMigrainWithProSimAura` BOOLEAN NOT NULL,
  `PotConfPrevSympoBrainLesion` BOOLEAN NOT NULL,
  `PotConfHistSimPsychogenSympt` BOOLEAN NOT NULL,
  `OtherHistory` TEXT NULL
);

CREATE TABLE IF NOT EXISTS `labsandinvestigation` (
  `LabsAndInvestigationID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `contraindication` (
  `ContraindicationID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `nihsscale` (
  `NIHSScaleID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `Registration` (
  `RegistrationID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  `DocumentID` INT NOT NULL,
  `HandednessRight` BOOLEAN NOT NULL,
  `HandednessLeft` BOOLEAN NOT NULL,
  `HandednessUnknown` BOOLEAN NOT NULL,
  `OnsetWitnessed` BOOLEAN NOT NULL,
  `WokeWithSymptoms` BOOLEAN NOT NULL,
  `Age` INT NOT NULL,
  `LastSeenWell` DATETIME NOT NULL,
  `ArrivalAtED` DATETIME NOT NULL,
  `ConsutBegan` DATETIME NOT NULL,
  `CTHead` DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS `thrombolysis` (
  `ThrombolysisID` INT NOT NULL AUTO_INCREMENT PRIMARY KEY
);
