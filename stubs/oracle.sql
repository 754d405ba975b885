-- Stand-in for the Oracle built-ins that the code calls, on PostgreSQL 15 with orafce (its schema
-- "oracle" serves nvl, decode, instr, trunc and dual). Loaded before db/.
CREATE EXTENSION IF NOT EXISTS orafce;
DO $$ BEGIN EXECUTE format('ALTER DATABASE %I SET search_path = "$user", public, oracle', current_database()); END $$;
SET search_path = "$user", public, oracle;

-- Oracle's decode and to_char over values whose type comes from their use (an untyped parameter,
-- a text column) or whose number types differ (COUNT against 1): orafce's forms need one known type.
ALTER EXTENSION orafce DROP FUNCTION oracle.decode(anyelement, anyelement, text, text);
DROP FUNCTION oracle.decode(anyelement, anyelement, text, text);
CREATE FUNCTION decode(expr anycompatible, search anycompatible, result text, otherwise text) RETURNS text
LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN expr IS NOT DISTINCT FROM search THEN result ELSE otherwise END $$;
-- With a number first result, Oracle's decode gives a NUMBER.
CREATE FUNCTION decode(expr text, search text, result integer, otherwise numeric) RETURNS numeric
LANGUAGE sql IMMUTABLE AS $$ SELECT CASE WHEN expr IS NOT DISTINCT FROM search THEN result ELSE otherwise END $$;
CREATE FUNCTION to_char(value text) RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT value $$;

-- The scheduler of the Oracle host (sys.dbms_scheduler, USER_SCHEDULER_JOBS), in its plainest form: each job
-- keeps its action, attributes, enabled state and last run; run_job runs the action at once.
CREATE SCHEMA dbms_scheduler;
CREATE TABLE dbms_scheduler.jobs (
    job_name varchar PRIMARY KEY,
    job_action text,
    repeat_interval varchar,
    enabled boolean DEFAULT false,
    last_start_date timestamptz,
    next_run_date timestamptz
);
CREATE VIEW user_scheduler_jobs AS
SELECT job_name, repeat_interval, last_start_date, next_run_date, CASE WHEN enabled THEN 'TRUE' ELSE 'FALSE' END AS enabled
  FROM dbms_scheduler.jobs;

CREATE PROCEDURE dbms_scheduler.set_attribute(name varchar, attribute varchar, value varchar)
LANGUAGE plpgsql AS $$
BEGIN
    IF lower(attribute) = 'repeat_interval' THEN
        UPDATE dbms_scheduler.jobs j SET repeat_interval = value WHERE j.job_name = upper(name);
    ELSIF lower(attribute) = 'job_action' THEN
        UPDATE dbms_scheduler.jobs j SET job_action = value WHERE j.job_name = upper(name);
    END IF;
END $$;

CREATE PROCEDURE dbms_scheduler.enable(name varchar)
LANGUAGE sql AS $$ UPDATE dbms_scheduler.jobs SET enabled = true WHERE job_name = upper(name) $$;

CREATE PROCEDURE dbms_scheduler.disable(name varchar)
LANGUAGE sql AS $$ UPDATE dbms_scheduler.jobs SET enabled = false WHERE job_name = upper(name) $$;

CREATE PROCEDURE dbms_scheduler.run_job(job_name varchar, use_current_session boolean DEFAULT true)
LANGUAGE plpgsql AS $$
DECLARE
    v_action text;
BEGIN
    SELECT j.job_action INTO v_action FROM dbms_scheduler.jobs j WHERE j.job_name = upper(run_job.job_name);
    UPDATE dbms_scheduler.jobs j SET last_start_date = now() WHERE j.job_name = upper(run_job.job_name);
    IF v_action IS NOT NULL THEN
        EXECUTE v_action;
    END IF;
END $$;

-- Oracle converts text to the number or date a column holds when it is stored there.
CREATE CAST (text AS integer) WITH INOUT AS ASSIGNMENT;
CREATE CAST (text AS numeric) WITH INOUT AS ASSIGNMENT;
CREATE CAST (text AS timestamp) WITH INOUT AS ASSIGNMENT;
