-- Schema of the general database for generalEntities (see ModelGeneral.ssdl): the License and
-- Serialized tables, readable by dbreader. Quoted names keep the mixed case EF queries with.
CREATE TABLE IF NOT EXISTS public."License"
(
    "ID" serial PRIMARY KEY,
    "UID" text,
    "DurationInDays" integer NOT NULL,
    "Email" text,
    "GenerateDate" timestamp NOT NULL,
    "Product" text,
    "LicBase64" text,
    "isActive" boolean NOT NULL
);

CREATE TABLE IF NOT EXISTS public."Serialized"
(
    "ID" serial PRIMARY KEY,
    "Plugin" text,
    "Standard" text,
    "Type" text,
    "Name" text,
    "Data" bytea
);

GRANT SELECT ON public."License", public."Serialized" TO dbreader;
