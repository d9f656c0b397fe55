CREATE TABLE "CompanyRef" (
    "Code" text PRIMARY KEY,
    "Name" text,
    "VAT" text,
    "TeamsManagementSettingsTeams" boolean,
    "TeamsLimitedUsersAccess" boolean,
    "TeamsManagementSettingsTeamsForAPP" boolean,
    "TeamsLimitedUsersAccessForAPP" boolean,
    "FenlalioTrust" boolean,
    "LegalName" text,
    "CommercialName" text,
    "WantToDO" integer,
    "IsActive" boolean,
    "LogoImageName" text,
    "Province" text,
    "CountryOriginCode" text
);

CREATE TABLE "UserRef" (
    "Id" bigserial,
    "Code" text PRIMARY KEY,
    "CAT" text,
    "DisplayName" text
);

CREATE TABLE "UserKey" (
    "KeyType" integer,
    "Key" text,
    "UserCode" text,
    "IsAppKey" boolean,
    PRIMARY KEY ("KeyType", "Key", "UserCode")
);

CREATE TABLE "ContractNoticeRef" (
    "UniqueIdentifier" text PRIMARY KEY,
    "ContractNoticeState" integer,
    "Description" text,
    "DueDateForReceivingObjections" timestamptz,
    "DueDateForReceivingReplies" timestamptz,
    "FullLocation" text,
    "OpeningRepliesDate" timestamptz,
    "RequestName" text,
    "RequestReference" text,
    "TimeZone" text,
    "CurrentVersion" boolean,
    "MostRecent" boolean,
    "LimitRepliesToSmallCompaniesByLot" boolean
);

CREATE TABLE "BusinessUnit" (
    "UniqueIdentifier" text PRIMARY KEY,
    "ParentUniqueIdentifier" text,
    "ParentCompanyCode" text,
    "IsRoot" boolean,
    "UsersIds" bigint[],
    "NumOfUsers" integer,
    "Name" text,
    "Description" text,
    "ActivationState" integer,
    "Contact" text
);

CREATE TABLE "ObjectReferenceUpdateLog" (
    "LogDate" timestamptz PRIMARY KEY
);

CREATE SEQUENCE "Buid";
