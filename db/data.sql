-- System data: the lookup rows that jobs read and no job writes, and the first account set with its
-- administrator, who signs in as admin / 123456 (stored as SaveUserPassWord stores passwords: the MD5).

INSERT INTO tp_mst_account (accountid, accountcode, accountname, valueflag, createuserid, updateuserid)
VALUES (1, 'SYS', 'System account set', 1, 1, 1);

INSERT INTO tp_mst_organization (organizationid, organizationcode, organizationname, organizationfullname, address, isleafnode, accountid, valueflag, createuserid, updateuserid)
VALUES (1, '001', 'Head office', 'Head office', '-', 1, 1, 1, 1, 1);

INSERT INTO tp_mst_user (userid, usercode, username, password, organizationid, accountid, accountcode, valueflag, createuserid, updateuserid)
VALUES (1, 'admin', 'Administrator', 'E10ADC3949BA59ABBE56E057F20F883E', 1, 1, 'SYS', 1, 1, 1);

INSERT INTO tp_mst_userright (userid, functioncode, createuserid) VALUES (1, '[ALL]', 1), (1, '[ALL2]', 1);
INSERT INTO tp_mst_userpurview (userid, purviewtype, purviewid, createuserid)
SELECT 1, t, -1, 1 FROM generate_series(1, 13) t;

INSERT INTO tp_sys_function (functioncode, functionlevel, functionname, fullname, functionflag, functionbuttonflag, functionprogram, displayno) VALUES
('F01', '01', 'System', 'System', 1, 0, 1, 1),
('F0101', '0101', 'Users', 'System→Users', 1, 0, 1, 2),
('F0102', '0102', 'Rights', 'System→Rights', 1, 0, 1, 3),
('F0103', '0103', 'Master data', 'System→Master data', 1, 0, 1, 4),
('P01', '51', 'Production', 'Production', 1, 0, 2, 5),
('P0101', '5101', 'Scan', 'Production→Scan', 1, 0, 2, 6);

INSERT INTO tp_mst_systemsetting (settingcode, settingname, categoryname, settingvalue, settingdefaultvalues, tooltip, editflag, displayno, accountid, updateuserid) VALUES
('S_LGN_0001', 'Wrong passwords before lock', 'Sign-in', '5', '5', 'Times', 1, 1, 1, 1),
('S_CMN_0001', 'Company name', 'Common', 'Factory', 'Factory', 'Name', 1, 2, 1, 1),
('AdditionalYieldRate', 'Additional yield rate', 'Production', '0', '0', 'Percent', 1, 3, 1, 1);

INSERT INTO tp_mst_systemdate (systemdatetype, datevalue, remarks, accountid, updateuserid) VALUES
(5, date_trunc('month', localtimestamp(0)), 'Settlement time', 1, 1);

INSERT INTO tp_sys_staffstatus (staffstatusid, staffstatusname, displayno) VALUES (1, 'On duty', 1), (2, 'Probation', 2), (3, 'Left', 3);

INSERT INTO tp_sys_datadictionaryclass (datadictionaryclass, datadictionaryclassname, displayno, programtype) VALUES
('C01', 'Production', 1, 1), ('C02', 'Quality', 2, 1);
INSERT INTO tp_sys_datadictionarytype (datadictionarytype, datadictionarytypename, datadictionaryclass, displayno) VALUES
('TPC001', 'Glaze types', 'C01', 1), ('TPC002', 'Kiln types', 'C01', 2), ('TQC001', 'Check places', 'C02', 3);

INSERT INTO tp_sys_goodsleveltype (goodsleveltypeid, goodsleveltypename, issemifinishedex, sfedisplayno, isfinishedex, fedisplayno, isfinished, isscrapped, candisable, displayno) VALUES
(1, 'First grade', 0, 1, 1, 1, 1, 0, 0, 1),
(2, 'Second grade', 0, 2, 1, 2, 1, 0, 1, 2),
(3, 'Scrap', 1, 3, 0, 3, 0, 1, 1, 3);
INSERT INTO tp_mst_goodslevel (goodslevelname, goodsleveltypeid, issemifinishedex, sfedisplayno, isfinishedex, fedisplayno, isfinished, isscrapped, candisable, accountid, createuserid, updateuserid)
SELECT goodsleveltypename, goodsleveltypeid, issemifinishedex, sfedisplayno, isfinishedex, fedisplayno, isfinished, isscrapped, candisable, 1, 1, 1
  FROM tp_sys_goodsleveltype;

INSERT INTO tp_mst_goodstype (goodstypecode, goodstypename, goodstypefullname, isleafnode, accountid, createuserid, updateuserid)
VALUES ('001', 'Goods types', 'Goods types', 1, 1, 1, 1);

INSERT INTO tp_sys_semichecktype (semichecktypeid, semichecktypename, displayno) VALUES (1, 'Semi-check', 1), (2, 'Glaze check', 2);
INSERT INTO tp_sys_resemichecktype (resemichecktypeid, resemichecktypename, displayno) VALUES (11, 'Semi-check again', 3);

INSERT INTO tp_sys_gmouldstatus (gmouldstatusid, gmouldstatusname, displayno) VALUES (1, 'Running', 1), (2, 'Stopped', 2);
INSERT INTO tp_sys_processmodeltype (processmodeltypeid, processmodeltypename, displayno) VALUES (1, 'Grouting', 1), (2, 'Firing', 2), (3, 'Checking', 3);
INSERT INTO tp_sys_auditstatus (auditstatusid, auditstatusname, displayno) VALUES (0, 'Waiting', 1), (1, 'Passed', 2), (2, 'Refused', 3);
INSERT INTO tp_sys_jobspricetype (jobspricetypeid, jobspricetypename, displayno) VALUES (1, 'By piece', 1), (2, 'By time', 2);

INSERT INTO tp_sys_barcodeprintitem (itemcode, itemname, itemsample, itemstyle, controlcode, displayno) VALUES
('barcode', 'Barcode', '100000001', 'barcode', 'BC', 1),
('goodscode', 'Goods code', 'G-001', 'text', 'TX', 2),
('goodsname', 'Goods name', 'Basin', 'text', 'TX', 3),
('logoname', 'Logo', 'Brand', 'text', 'TX', 4),
('printdate', 'Print date', '2026-01-01', 'text', 'TX', 5);
INSERT INTO tp_sys_mouldlableprintitem (itemcode, itemname, itemsample, itemstyle, controlcode, displayno) VALUES
('barcode', 'Mould barcode', 'M00000001', 'barcode', 'BC', 1),
('goodscode', 'Goods code', 'G-001', 'text', 'TX', 2),
('suppliername', 'Supplier', 'Supplier', 'text', 'TX', 3),
('printdate', 'Print date', '2026-01-01', 'text', 'TX', 4);

INSERT INTO t_sys_upgraderecord (releaseid, version, releasedate, upgradetime) VALUES
(0, '0.0.0', '2020-01-01', '2020-01-01'),
(1, '1.0.0', '2024-03-01', '2024-03-02'),
(2, '1.1.0', '2025-06-01', '2025-06-02');
INSERT INTO t_sys_upgradedescription (releaseid, desno, description) VALUES
(1, 1, 'First release'), (2, 1, 'Worker groups'), (2, 2, 'Mould labels');

-- The monthly backup of the goods in production, run by the host's scheduler.
INSERT INTO dbms_scheduler.jobs (job_name, job_action, repeat_interval, enabled) VALUES
('BAKUP_INPRODUCTION_BYMONTH',
 'INSERT INTO tp_pm_inproduction_bakbymonth SELECT date_trunc(''month'', localtimestamp(0)), p.* FROM tp_pm_inproduction p',
 'FREQ=MONTHLY;BYMONTHDAY=1;BYHOUR=2', true);
