-- The stored procedures and functions that the SystemModule code calls, in their plainest form.
-- Each takes its parameters in the caller's order; each RefCursor output is a cursor over the rows
-- that its name and callers imply. A text filter that is NULL (or '', which the client sends as NULL)
-- is no filter.

-- Sign-in and session refresh. out_LoginStatus: 0 signed in; 1 no such account; 2 no such user or a
-- wrong password; 3 the user is locked (as many wrong passwords in a row as the account's setting
-- S_LGN_0001 allows, five where it is not set, lock it; the count starts again at the lock).
CREATE PROCEDURE PRO_SYS_DoLogin(in_AccountCode varchar, in_UserCode varchar, in_UserPassword varchar, in_MAC varchar,
    in_SessionKey varchar, in_ComputerName varchar, in_IP varchar, in_LoginType varchar,
    OUT out_LoginStatus integer, OUT out_UserOrganization refcursor, OUT out_Navigation refcursor,
    OUT out_UserRightData refcursor, OUT out_UserRangeRightData refcursor, OUT out_Function refcursor)
LANGUAGE plpgsql AS $$
DECLARE
    v_accountid integer;
    v_user tp_mst_user%ROWTYPE;
    v_userid integer;
BEGIN
    SELECT accountid INTO v_accountid FROM tp_mst_account WHERE accountcode = in_AccountCode AND valueflag = 1;
    SELECT * INTO v_user FROM tp_mst_user WHERE accountid = v_accountid AND usercode = in_UserCode AND valueflag = 1;
    IF v_accountid IS NULL THEN
        out_LoginStatus := 1;
    ELSIF v_user.userid IS NULL THEN
        out_LoginStatus := 2;
    ELSIF EXISTS (SELECT 1 FROM tp_mst_userlogin WHERE userid = v_user.userid AND islocked = 1) THEN
        out_LoginStatus := 3;
    ELSIF upper(v_user.password) IS DISTINCT FROM upper(in_UserPassword) THEN
        out_LoginStatus := 2;
        INSERT INTO tp_mst_userlogin (userid, loginfailcount) VALUES (v_user.userid, 1)
            ON CONFLICT (userid) DO UPDATE SET loginfailcount = tp_mst_userlogin.loginfailcount + 1;
        UPDATE tp_mst_userlogin SET islocked = 1, locktime = localtimestamp(0), loginfailcount = 0
         WHERE userid = v_user.userid
           AND loginfailcount >= coalesce((SELECT settingvalue::integer FROM tp_mst_systemsetting
                                            WHERE accountid = v_accountid AND settingcode = 'S_LGN_0001'), 5);
    ELSE
        out_LoginStatus := 0;
        v_userid := v_user.userid;
        INSERT INTO tp_mst_userlogin (userid, sessionkey, mac, ip, computername, logintype, logintime, loginfailcount)
        VALUES (v_userid, in_SessionKey, in_MAC, in_IP, in_ComputerName, in_LoginType, localtimestamp(0), 0)
        ON CONFLICT (userid) DO UPDATE SET sessionkey = EXCLUDED.sessionkey, mac = EXCLUDED.mac, ip = EXCLUDED.ip,
            computername = EXCLUDED.computername, logintype = EXCLUDED.logintype, logintime = EXCLUDED.logintime,
            loginfailcount = 0;
    END IF;
    OPEN out_UserOrganization FOR
        SELECT u.userid, u.usercode, u.username, a.accountid, a.accountcode, a.accountname,
               o.organizationid, o.organizationcode, o.organizationname, l.sessionkey
          FROM tp_mst_user u
          JOIN tp_mst_account a ON a.accountid = u.accountid
          LEFT JOIN tp_mst_organization o ON o.organizationid = u.organizationid
          LEFT JOIN tp_mst_userlogin l ON l.userid = u.userid
         WHERE u.userid = v_userid;
    OPEN out_Navigation FOR
        SELECT f.functioncode, f.functionlevel, f.functionname, f.fullname, f.functionflag, f.functionbuttonflag
          FROM tp_sys_function f
         WHERE f.valueflag = 1 AND f.functionflag = 1
           AND EXISTS (SELECT 1 FROM tp_mst_userright r WHERE r.userid = v_userid
                        AND (r.functioncode = f.functioncode OR r.functioncode IN ('[ALL]', '[ALL2]')))
         ORDER BY f.functionlevel;
    OPEN out_UserRightData FOR
        SELECT functioncode FROM tp_mst_userright WHERE userid = v_userid ORDER BY functioncode;
    OPEN out_UserRangeRightData FOR
        SELECT purviewtype, purviewid FROM tp_mst_userpurview WHERE userid = v_userid ORDER BY purviewtype, purviewid;
    OPEN out_Function FOR
        SELECT functioncode, functionlevel, functionname, fullname, functionflag, functionbuttonflag, functionprogram
          FROM tp_sys_function WHERE valueflag = 1 AND v_userid IS NOT NULL ORDER BY functionlevel;
END $$;

CREATE PROCEDURE PRO_MST_SearchUser(in_accountID integer, in_userID integer, in_userCode varchar, in_userName varchar,
    in_organizationID integer, in_remarks varchar, in_limitMAC varchar, in_isWorker integer, OUT rs_result refcursor,
    in_ValueFlag varchar, in_IsLocked varchar)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT u.*, o.organizationcode, o.organizationname, coalesce(l.islocked, 0) AS islocked
          FROM tp_mst_user u
          LEFT JOIN tp_mst_organization o ON o.organizationid = u.organizationid
          LEFT JOIN tp_mst_userlogin l ON l.userid = u.userid
         WHERE u.accountid = in_accountID
           AND (in_userCode IS NULL OR strpos(u.usercode, in_userCode) > 0)
           AND (in_userName IS NULL OR strpos(u.username, in_userName) > 0)
           AND (coalesce(in_organizationID, 0) = 0 OR u.organizationid = in_organizationID)
           AND (in_remarks IS NULL OR strpos(u.remarks, in_remarks) > 0)
           AND (in_limitMAC IS NULL OR strpos(u.limitmac, in_limitMAC) > 0)
           AND (coalesce(in_isWorker, 0) = 0 OR u.isworker = in_isWorker)
           AND (in_ValueFlag IS NULL OR u.valueflag = in_ValueFlag::integer)
           AND (in_IsLocked IS NULL OR coalesce(l.islocked, 0) = in_IsLocked::integer)
         ORDER BY u.usercode;
END $$;

CREATE PROCEDURE PRO_MST_GetUserCode(in_accountID integer, in_userID integer, in_userCode varchar, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR SELECT userid, usercode FROM tp_mst_user WHERE accountid = in_accountID AND usercode = in_userCode;
END $$;

-- A production work code is a staff code.
CREATE PROCEDURE PRO_MST_GetWorkCode(in_accountID integer, in_userID integer, in_workrCode varchar, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR SELECT staffid, staffcode FROM tp_hr_staff WHERE accountid = in_accountID AND staffcode = in_workrCode;
END $$;

CREATE PROCEDURE PRO_MST_GetUserRowData(in_userID integer, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT u.*, o.organizationcode, o.organizationname
          FROM tp_mst_user u LEFT JOIN tp_mst_organization o ON o.organizationid = u.organizationid
         WHERE u.userid = in_userID;
END $$;

-- valueFlag 1: active organizations only; leafFlag 1: leaves only.
CREATE PROCEDURE PRO_MST_GetOrganization(accountID integer, valueFlag integer, leafFlag integer, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT * FROM tp_mst_organization o
         WHERE o.accountid = PRO_MST_GetOrganization.accountID
           AND (PRO_MST_GetOrganization.valueFlag <> 1 OR o.valueflag = 1)
           AND (PRO_MST_GetOrganization.leafFlag <> 1 OR o.isleafnode = 1)
         ORDER BY o.organizationcode;
END $$;

CREATE PROCEDURE PRO_MST_SearchOrganization(in_accountID integer, in_userID integer, in_operateOrganization integer,
    in_isLimitAccountOrganization integer, in_isOnlyDisplayEnd integer, in_organizationID integer,
    in_organizationCode varchar, in_organizationName varchar, in_leader varchar, in_letterMarket varchar,
    in_telephone varchar, in_address varchar, in_remarks varchar, in_valueFlags varchar, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT o.* FROM tp_mst_organization o
         WHERE (in_isLimitAccountOrganization <> 1 OR o.accountid = in_accountID)
           AND (in_isOnlyDisplayEnd <> 1 OR o.isleafnode = 1)
           AND (coalesce(in_organizationID, 0) = 0 OR o.organizationid = in_organizationID)
           AND (in_organizationCode IS NULL OR o.organizationcode LIKE in_organizationCode || '%')
           AND (in_organizationName IS NULL OR strpos(o.organizationname, in_organizationName) > 0)
           AND (in_leader IS NULL OR strpos(o.leader, in_leader) > 0)
           AND (in_letterMarket IS NULL OR strpos(o.lettermarket, in_letterMarket) > 0)
           AND (in_telephone IS NULL OR strpos(o.telephone, in_telephone) > 0)
           AND (in_address IS NULL OR strpos(o.address, in_address) > 0)
           AND (in_remarks IS NULL OR strpos(o.remarks, in_remarks) > 0)
           AND (in_valueFlags IS NULL OR strpos(',' || in_valueFlags || ',', ',' || o.valueflag || ',') > 0)
           AND (in_operateOrganization <> 1 OR EXISTS (SELECT 1 FROM tp_mst_userpurview p
                 WHERE p.userid = in_userID AND p.purviewtype IN (1, 2) AND p.purviewid IN (-1, o.organizationid)))
         ORDER BY o.organizationcode;
END $$;

CREATE PROCEDURE PRO_MST_GetOrganizationRowData(in_organizationID integer, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR SELECT * FROM tp_mst_organization WHERE organizationid = in_organizationID;
END $$;

CREATE PROCEDURE PRO_SYS_GetProcessModelType(OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR SELECT * FROM tp_sys_processmodeltype ORDER BY displayno;
END $$;

CREATE PROCEDURE PRO_PC_GetProductionLin(in_productionLineCode varchar, in_productionLineName varchar,
    in_productionLineIDS varchar, in_accountID integer, OUT out_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_result FOR
        SELECT * FROM tp_pc_productionline p
         WHERE p.accountid = in_accountID AND p.valueflag = 1
           AND (in_productionLineCode IS NULL OR strpos(p.productionlinecode, in_productionLineCode) > 0)
           AND (in_productionLineName IS NULL OR strpos(p.productionlinename, in_productionLineName) > 0)
           AND (in_productionLineIDS IS NULL OR strpos(',' || in_productionLineIDS || ',', ',' || p.productionlineid || ',') > 0)
         ORDER BY p.displayno, p.productionlinecode;
END $$;

CREATE PROCEDURE PRO_MST_GetGoodsType(in_accountID integer, in_valueFlag integer, in_leafFlag integer, OUT out_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_result FOR
        SELECT * FROM tp_mst_goodstype t
         WHERE t.accountid = in_accountID
           AND (in_valueFlag <> 1 OR t.valueflag = 1)
           AND (in_leafFlag <> 1 OR t.isleafnode = 1)
         ORDER BY t.goodstypecode;
END $$;

CREATE PROCEDURE PRO_MST_GetRptProcedure(in_rptProcedureId integer, in_rptProcedureCode varchar, in_rptProcedureName varchar,
    in_rptProcedureType varchar, in_accountID integer, OUT out_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_result FOR
        SELECT * FROM tp_mst_rptprocedure r
         WHERE r.accountid = in_accountID
           AND (coalesce(in_rptProcedureId, 0) = 0 OR r.rptprocedureid = in_rptProcedureId)
           AND (in_rptProcedureCode IS NULL OR strpos(r.rptprocedurecode, in_rptProcedureCode) > 0)
           AND (in_rptProcedureName IS NULL OR strpos(r.rptprocedurename, in_rptProcedureName) > 0)
           AND (in_rptProcedureType IS NULL OR r.rptproceduretype = in_rptProcedureType)
         ORDER BY r.displayno, r.rptprocedureid;
END $$;

CREATE PROCEDURE PRO_MST_GetRptProcedureBYID(in_rptProcedureId integer, OUT out_rptSResult refcursor, OUT out_rptTresult refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_rptSResult FOR SELECT * FROM tp_mst_rptsprocedure WHERE rptprocedureid = in_rptProcedureId ORDER BY rptsprocedureid;
    OPEN out_rptTresult FOR SELECT * FROM tp_mst_rpttprocedure WHERE rptprocedureid = in_rptProcedureId ORDER BY rpttprocedureid;
END $$;

-- A scanned code is the product's barcode itself.
CREATE FUNCTION FUN_CMN_GetBarCode(in_barcode varchar, in_type varchar, in_accountid integer) RETURNS varchar
LANGUAGE sql AS $$
    SELECT barcode FROM tp_pm_inproduction WHERE barcode = in_barcode AND accountid = in_accountid
$$;

-- out_Status: 0 found; -1 no such barcode in production; -2 no print layout for its goods type.
CREATE PROCEDURE PRO_PM_GETBarCodePrintDATA(in_Barcode varchar, in_AccountID integer, in_UserID integer,
    OUT out_Status integer, OUT out_Message varchar, OUT out_LayoutData refcursor, OUT out_PrintData refcursor)
LANGUAGE plpgsql AS $$
DECLARE
    v_goodsid integer;
    v_logoid integer;
    v_layoutid integer;
BEGIN
    SELECT p.goodsid, coalesce(p.logoid, g.logoid) INTO v_goodsid, v_logoid
      FROM tp_pm_inproduction p JOIN tp_mst_goods g ON g.goodsid = p.goodsid
     WHERE p.barcode = in_Barcode AND p.accountid = in_AccountID;
    SELECT l.layoutid INTO v_layoutid
      FROM tp_mst_barcodeprintlayout l JOIN tp_mst_goods g ON g.goodstypeid = l.goodstypeid
     WHERE g.goodsid = v_goodsid AND l.accountid = in_AccountID AND l.valueflag = 1
       AND (l.logoid = v_logoid OR l.logoid IS NULL)
     ORDER BY l.logoid NULLS LAST LIMIT 1;
    IF v_goodsid IS NULL THEN
        out_Status := -1;
        out_Message := 'Barcode ' || coalesce(in_Barcode, '') || ' is not in production.';
    ELSIF v_layoutid IS NULL THEN
        out_Status := -2;
        out_Message := 'No barcode print layout for the goods type of ' || in_Barcode || '.';
    ELSE
        out_Status := 0;
    END IF;
    OPEN out_LayoutData FOR
        SELECT layoutid, layoutname, layoutdata, width, height FROM tp_mst_barcodeprintlayout
         WHERE layoutid = v_layoutid AND out_Status = 0;
    OPEN out_PrintData FOR
        SELECT in_Barcode AS barcode, g.goodscode, g.goodsname, g.goodsspecification, g.goodsmodel, t.goodstypename,
               lg.logoname, coalesce(s.materialcode, g.materialcode) AS materialcode,
               coalesce(s.waterlabelcode, g.waterlabelcode) AS waterlabelcode, g.seatcovercode, g.printcopies,
               to_char(localtimestamp(0), 'YYYY-MM-DD') AS printdate
          FROM tp_mst_goods g
          LEFT JOIN tp_mst_goodstype t ON t.goodstypeid = g.goodstypeid
          LEFT JOIN tp_mst_logo lg ON lg.logoid = v_logoid
          LEFT JOIN tp_mst_goodslogosap s ON s.goodsid = g.goodsid AND s.logoid = v_logoid
         WHERE g.goodsid = v_goodsid AND out_Status = 0;
END $$;

-- out_Status: 0 found; -1 no such mould barcode; -2 no mould-label layout for its goods type.
CREATE PROCEDURE PRO_PM_GETMouldLablePrintDATA(in_Barcode varchar, in_AccountID integer,
    OUT out_Status integer, OUT out_Message varchar, OUT out_LayoutData refcursor, OUT out_PrintData refcursor)
LANGUAGE plpgsql AS $$
DECLARE
    v_goodsid integer;
    v_layoutid integer;
BEGIN
    SELECT goodsid INTO v_goodsid FROM tp_pm_mould WHERE barcode = in_Barcode AND accountid = in_AccountID;
    SELECT l.layoutid INTO v_layoutid
      FROM tp_mst_mouldlableprintlayout l LEFT JOIN tp_mst_goods g ON g.goodsid = v_goodsid
     WHERE l.accountid = in_AccountID AND l.valueflag = 1 AND (l.goodstypeid = g.goodstypeid OR l.goodstypeid IS NULL)
     ORDER BY l.goodstypeid NULLS LAST LIMIT 1;
    IF v_goodsid IS NULL THEN
        out_Status := -1;
        out_Message := 'Mould barcode ' || coalesce(in_Barcode, '') || ' does not exist.';
    ELSIF v_layoutid IS NULL THEN
        out_Status := -2;
        out_Message := 'No mould label print layout for the goods type of ' || in_Barcode || '.';
    ELSE
        out_Status := 0;
    END IF;
    OPEN out_LayoutData FOR
        SELECT layoutid, layoutname, layoutdata, width, height FROM tp_mst_mouldlableprintlayout
         WHERE layoutid = v_layoutid AND out_Status = 0;
    OPEN out_PrintData FOR
        SELECT in_Barcode AS barcode, g.goodscode, g.goodsname, g.mouldmaterialcode, g.mouldweight, g.mouldcost,
               g.standardgroutingnum, g.mouldoutputcount, m.suppliername,
               to_char(localtimestamp(0), 'YYYY-MM-DD') AS printdate
          FROM tp_pm_mould m JOIN tp_mst_goods g ON g.goodsid = m.goodsid
         WHERE m.barcode = in_Barcode AND m.accountid = in_AccountID AND out_Status = 0;
END $$;

CREATE PROCEDURE PRO_MST_SerachGoods(account integer, goodsID integer, goodsCode varchar, goodsName varchar,
    goodsSpecification varchar, goodsModel varchar, goodsTypeCode varchar, glazeTypeID integer, ceaseFlag varchar,
    remarks varchar, valueFlag varchar, OUT rs_result refcursor, OUT rs_result_img refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT g.*, t.goodstypecode, t.goodstypename, l.logocode, l.logoname
          FROM tp_mst_goods g
          LEFT JOIN tp_mst_goodstype t ON t.goodstypeid = g.goodstypeid
          LEFT JOIN tp_mst_logo l ON l.logoid = g.logoid
         WHERE g.accountid = account
           AND (coalesce(PRO_MST_SerachGoods.goodsID, 0) = 0 OR g.goodsid = PRO_MST_SerachGoods.goodsID)
           AND (PRO_MST_SerachGoods.goodsCode IS NULL OR strpos(g.goodscode, PRO_MST_SerachGoods.goodsCode) > 0)
           AND (PRO_MST_SerachGoods.goodsName IS NULL OR strpos(g.goodsname, PRO_MST_SerachGoods.goodsName) > 0)
           AND (PRO_MST_SerachGoods.goodsSpecification IS NULL OR strpos(g.goodsspecification, PRO_MST_SerachGoods.goodsSpecification) > 0)
           AND (PRO_MST_SerachGoods.goodsModel IS NULL OR strpos(g.goodsmodel, PRO_MST_SerachGoods.goodsModel) > 0)
           AND (PRO_MST_SerachGoods.goodsTypeCode IS NULL OR t.goodstypecode LIKE PRO_MST_SerachGoods.goodsTypeCode || '%')
           AND (PRO_MST_SerachGoods.glazeTypeID IS NULL OR g.glazetypeid = PRO_MST_SerachGoods.glazeTypeID)
           AND (PRO_MST_SerachGoods.ceaseFlag IS NULL OR g.ceaseflag = PRO_MST_SerachGoods.ceaseFlag::integer)
           AND (PRO_MST_SerachGoods.remarks IS NULL OR strpos(g.remarks, PRO_MST_SerachGoods.remarks) > 0)
           AND (PRO_MST_SerachGoods.valueFlag IS NULL OR g.valueflag = PRO_MST_SerachGoods.valueFlag::integer)
         ORDER BY g.goodscode;
    OPEN rs_result_img FOR
        SELECT i.goodsimageid, i.goodsid, i.thumbnail, i.valueflag
          FROM tp_mst_goodsimage i JOIN tp_mst_goods g ON g.goodsid = i.goodsid
         WHERE g.accountid = account AND i.valueflag = 1
           AND (coalesce(PRO_MST_SerachGoods.goodsID, 0) = 0 OR g.goodsid = PRO_MST_SerachGoods.goodsID)
           AND (PRO_MST_SerachGoods.goodsCode IS NULL OR strpos(g.goodscode, PRO_MST_SerachGoods.goodsCode) > 0)
         ORDER BY i.goodsimageid;
END $$;

CREATE PROCEDURE PRO_MST_GetWorker(accountID integer, OUT rs_worker refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_worker FOR
        SELECT userid, usercode, username FROM tp_mst_user u
         WHERE u.accountid = PRO_MST_GetWorker.accountID AND isworker = 1 AND valueflag = 1 ORDER BY usercode;
END $$;

CREATE PROCEDURE PRO_MST_GetJobs(accountID integer, OUT rs_jobs refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_jobs FOR
        SELECT jobsid, jobscode, jobsname FROM tp_mst_jobs j
         WHERE j.accountid = PRO_MST_GetJobs.accountID AND valueflag = 1 ORDER BY jobscode;
END $$;

CREATE PROCEDURE PRO_MST_GetDefect(accountID integer, OUT rs_defect refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_defect FOR
        SELECT d.defectid, d.defectcode, d.defectname, d.defecttypeid, t.defecttypename
          FROM tp_mst_defect d LEFT JOIN tp_mst_defecttype t ON t.defecttypeid = d.defecttypeid
         WHERE d.accountid = PRO_MST_GetDefect.accountID AND d.valueflag = 1 ORDER BY d.defectcode;
END $$;

CREATE PROCEDURE PRO_MST_GetImageByGoodsId(in_accountID integer, in_goodsID integer, OUT rs_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN rs_result FOR
        SELECT goodsimageid, goodsid, thumbnail, image, accountid, valueflag FROM tp_mst_goodsimage
         WHERE accountid = in_accountID AND goodsid = in_goodsID AND valueflag = 1 ORDER BY goodsimageid;
END $$;

CREATE PROCEDURE PRO_MST_GetDefectPosition(in_DefectPositionID integer, in_DefectPositionCode varchar,
    in_DefectPositionName varchar, in_AccountID integer, OUT out_rs_defect refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_rs_defect FOR
        SELECT defectpositionid, defectpositioncode, defectpositionname, remarks, valueflag FROM tp_mst_defectposition
         WHERE accountid = in_AccountID AND valueflag = 1
           AND (coalesce(in_DefectPositionID, 0) = 0 OR defectpositionid = in_DefectPositionID)
           AND (in_DefectPositionCode IS NULL OR strpos(defectpositioncode, in_DefectPositionCode) > 0)
           AND (in_DefectPositionName IS NULL OR strpos(defectpositionname, in_DefectPositionName) > 0)
         ORDER BY defectpositioncode;
END $$;

CREATE PROCEDURE PRO_MST_GetMouldType(in_accountID integer, in_valueFlag integer, OUT out_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_result FOR
        SELECT gmouldtypeid, gmouldtypecode, gmouldtypename, canmanytimes FROM tp_mst_gmouldtype
         WHERE accountid = in_accountID AND valueflag = in_valueFlag ORDER BY gmouldtypecode;
END $$;

-- The procedures of the production lines that the filters select.
CREATE PROCEDURE PRO_PC_GetProcedureList(in_procedureCode varchar, in_procedureName varchar, in_procedureIDS varchar,
    in_accountID integer, OUT out_result refcursor)
LANGUAGE plpgsql AS $$
BEGIN
    OPEN out_result FOR
        SELECT p.procedureid, p.procedurecode, p.procedurename, p.productionlineid, l.productionlinecode,
               l.productionlinename, p.nodeno, p.valueflag
          FROM tp_pc_procedure p JOIN tp_pc_productionline l ON l.productionlineid = p.productionlineid
         WHERE p.accountid = in_accountID AND p.valueflag = 1
           AND (in_procedureCode IS NULL OR strpos(l.productionlinecode, in_procedureCode) > 0)
           AND (in_procedureName IS NULL OR strpos(l.productionlinename, in_procedureName) > 0)
           AND (in_procedureIDS IS NULL OR strpos(',' || in_procedureIDS || ',', ',' || l.productionlineid || ',') > 0)
         ORDER BY l.productionlinecode, p.displayno;
END $$;
