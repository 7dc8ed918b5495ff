-- Stand-in for the ERP's Oracle tables that the report's SQL reads, and for Oracle's DECODE (six
-- arguments) and TO_NUMBER (one argument). Safe to load again.
CREATE TABLE IF NOT EXISTS FABRIC_INCOME_DAILY (
    WBEWBUCHDAT text, WBEWBUCHUHR text, FACTORY text, TYPE text, WBEWBESCHICH text, ARTICLE text,
    WBEWBS text, WBBDPART text, ORDERNO text, WBEWFC text, PCNUM bigint, WBEWMTR numeric);
CREATE TABLE IF NOT EXISTS FABRIC_INCOME_DAILY_M (LIKE FABRIC_INCOME_DAILY);
CREATE TABLE IF NOT EXISTS SDDAT (SDSA text, SDKEY text, SDDATEN text);
CREATE TABLE IF NOT EXISTS ICC_WBMOV (
    ICCWBMDAT text, ICCWBMNAME text, ICCWBMBS text, ICCWBMAUFKRS text, ICCWBMAUFLFD text,
    ICCWBMAUFPOS text, ICCWBMBESCHICH text, ICCWBMART text, ICCWBMFARBE text, ICCWBMVAR text,
    ICCWBMDPART text, ICCWBMMTR numeric, ICCWBMWAKZ text, ICCWBMTYPE text, ICCWBMLP text);

CREATE OR REPLACE FUNCTION DECODE(expr text, search1 text, result1 text, search2 text, result2 text, fallback text)
    RETURNS text LANGUAGE sql IMMUTABLE AS
$$ SELECT CASE WHEN expr IS NOT DISTINCT FROM search1 THEN result1
               WHEN expr IS NOT DISTINCT FROM search2 THEN result2 ELSE fallback END $$;
CREATE OR REPLACE FUNCTION TO_NUMBER(value text) RETURNS numeric LANGUAGE sql IMMUTABLE AS
$$ SELECT value::numeric $$;
