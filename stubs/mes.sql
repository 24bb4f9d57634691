-- Stand-in of the MES's Oracle database that MIVELIX.DLL calls, on PostgreSQL: a few tables and one
-- PL/pgSQL function per P_API_* procedure, with the procedure's name, its arguments in the library's
-- order (int where the library passes OracleDbType.Int32) and OUT o_message text. Replies are JSON
-- text {"result":"OK"|"NG","message":"...", ...data}, computed from the arguments and the tables:
-- uploads store what they are given, getters read it back, and an unknown or disabled resource, an
-- unknown operator, barcode or order gets NG. Loaded into a fresh database by stubs/mes.sh.

CREATE TABLE mes_user (user_code text PRIMARY KEY, user_name text, password text);
CREATE TABLE mes_resource (resource_id text PRIMARY KEY, operation text, enabled boolean);
CREATE TABLE mes_order (shop_order text PRIMARY KEY, item text, qty int, tech_no text, rules jsonb);
CREATE TABLE mes_standard (operation text, tech_no text, inspection_item text, inspection_desc text,
    standard text, upper_limit text, lower_limit text);
CREATE TABLE mes_sfc (sfc text PRIMARY KEY, shop_order text REFERENCES mes_order, cell_level text, cell_lot text);
CREATE TABLE mes_batch (batch_no text PRIMARY KEY, shop_order text, item text, qty int);
CREATE TABLE mes_upload (id serial PRIMARY KEY, proc text, sfc text, resource_id text, operation text, data text, args jsonb);
CREATE TABLE mes_bind (id serial PRIMARY KEY, cell text, xlb_barcode text, ppid_barcode text, work_order text,
    cell_type int, bind_date text, cz_user text, cell_level text, resource_id text, operation text);
CREATE TABLE mes_basket (box_barcode text, cell_barcode text, box_type int);

-- The stand-in's own reference data.
INSERT INTO mes_user VALUES ('OP001', '张三', 'pw001');
INSERT INTO mes_resource VALUES ('RES_FR_01', '08_FR', true), ('RES_PACK_01', 'PACK_XLBHJ', true), ('RES_OFF_01', '08_FR', false);
INSERT INTO mes_order VALUES ('SO-2401', 'CELL-280AH', 100, 'TECH-01', '{"max_ng": 3, "cell_level": "A"}'),
    ('SO-PACK-01', 'PACK-16S', 10, 'TECH-P1', '{"max_ng": 0}');
INSERT INTO mes_standard VALUES ('08_FR', 'TECH-01', 'PRESSURE', 'burst pressure (MPa)', '0.8', '1.0', '0.6'),
    ('08_OCV1', 'TECH-01', 'VOLTAGE', 'open circuit voltage (V)', '3.30', '3.40', '3.20'),
    ('PACK_XLBHJ', 'TECH-P1', 'WELD', 'weld resistance (mOhm)', '0.10', '0.20', '0.05');
INSERT INTO mes_sfc SELECT 'CELL' || lpad(n::text, 9, '0'), 'SO-2401', CASE WHEN n % 2 = 0 THEN 'B' ELSE 'A' END,
    'L' || (2400 + (n - 1) / 5) FROM generate_series(1, 24) n;
INSERT INTO mes_sfc VALUES ('PACK000000001', 'SO-PACK-01', NULL, NULL), ('PCB0000000001', 'SO-PACK-01', NULL, NULL);
INSERT INTO mes_batch VALUES ('B2401', 'SO-2401', 'ANODE-01', 500);

-- Helpers
CREATE FUNCTION mes_reply(i_result text, i_message text, i_data jsonb DEFAULT '{}') RETURNS text LANGUAGE sql
AS $$ SELECT (jsonb_build_object('result', i_result, 'message', i_message) || i_data)::text $$;

CREATE FUNCTION mes_ng_resource(i_resource text) RETURNS text LANGUAGE sql
AS $$ SELECT mes_reply('NG', format('resource %s is unknown or disabled', i_resource))
      WHERE NOT EXISTS (SELECT 1 FROM mes_resource WHERE resource_id = i_resource AND enabled) $$;

CREATE FUNCTION mes_ng_sfc(i_sfc text) RETURNS text LANGUAGE sql
AS $$ SELECT mes_reply('NG', format('barcode %s is unknown', i_sfc)) WHERE NOT EXISTS (SELECT 1 FROM mes_sfc WHERE sfc = i_sfc) $$;

CREATE FUNCTION mes_store(i_proc text, i_sfc text, i_resource text, i_operation text, i_data text, i_args jsonb DEFAULT '{}')
RETURNS text LANGUAGE plpgsql AS $$
BEGIN
    INSERT INTO mes_upload (proc, sfc, resource_id, operation, data, args) VALUES (i_proc, i_sfc, i_resource, i_operation, i_data, i_args);
    RETURN mes_reply('OK', format('%s stored', i_proc));
END $$;

-- Operators, barcodes, orders and standards
CREATE FUNCTION P_API_USERLOGIN(i_resource text, i_userinfo text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource),
        (SELECT mes_reply('OK', '', jsonb_build_object('user_name', user_name, 'password', password)) FROM mes_user WHERE user_code = i_userinfo),
        mes_reply('NG', format('operator %s is unknown', i_userinfo)));
END $$;

CREATE FUNCTION P_API_GETDATA_1(i_operation text, i_sfc text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', to_jsonb(s)) FROM mes_sfc s WHERE s.sfc = i_sfc), mes_ng_sfc(i_sfc));
END $$;

CREATE FUNCTION P_API_GETDATA_PACK(i_operation text, i_sfc text, i_resrce text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    -- Both quantities count NG items too: every finish uploaded for the order at this operation.
    o_message := coalesce(mes_ng_resource(i_resrce),
        (SELECT mes_reply('OK', '', to_jsonb(s) || jsonb_build_object('schedule_quantity', o.qty, 'completion_quantity',
            (SELECT count(*) FROM mes_upload u JOIN mes_sfc d ON d.sfc = u.sfc
             WHERE d.shop_order = o.shop_order AND u.proc = 'P_API_UploadData' AND u.operation = i_operation)))
         FROM mes_sfc s JOIN mes_order o ON o.shop_order = s.shop_order WHERE s.sfc = i_sfc),
        mes_ng_sfc(i_sfc));
END $$;

CREATE FUNCTION P_API_RESOURCE_CHECK(i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_reply('OK', format('resource %s is ready', i_resource)));
END $$;

CREATE FUNCTION P_API_TECH_STANDARD(i_operation text, i_techno text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', jsonb_build_object('data', jsonb_agg(to_jsonb(t) - 'operation' - 'tech_no')))
                           FROM mes_standard t WHERE t.operation = i_operation AND t.tech_no = i_techno HAVING count(*) > 0),
        mes_reply('NG', format('no standard of %s at %s', i_techno, i_operation)));
END $$;

CREATE FUNCTION P_API_PACK_STANDARD(i_work_order text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource),
        (SELECT mes_reply('OK', '', jsonb_build_object('work_order', o.shop_order, 'data',
            (SELECT coalesce(jsonb_agg(to_jsonb(t) - 'tech_no' ORDER BY t.operation), '[]') FROM mes_standard t WHERE t.tech_no = o.tech_no)))
         FROM mes_order o WHERE o.shop_order = i_work_order),
        mes_reply('NG', format('work order %s is unknown', i_work_order)));
END $$;

CREATE FUNCTION P_API_SHOPORDER_INFO(i_operation text, i_shoporder text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', to_jsonb(o) - 'rules') FROM mes_order o WHERE o.shop_order = i_shoporder),
        mes_reply('NG', format('shop order %s is unknown', i_shoporder)));
END $$;

CREATE FUNCTION P_API_GetWorkOrderRules(i_work_order text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', jsonb_build_object('rules', rules)) FROM mes_order WHERE shop_order = i_work_order),
        mes_reply('NG', format('work order %s is unknown', i_work_order)));
END $$;

CREATE FUNCTION P_API_Inventory_Info(i_operation text, i_resource text, i_batchno text, i_shoporder text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource),
        (SELECT mes_reply('OK', '', to_jsonb(b)) FROM mes_batch b WHERE b.batch_no = i_batchno AND b.shop_order = i_shoporder),
        mes_reply('NG', format('batch %s of %s is unknown', i_batchno, i_shoporder)));
END $$;

-- Cells
CREATE FUNCTION P_API_GetCellLever(i_cell_barcode text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', jsonb_build_object('cell_level', cell_level)) FROM mes_sfc WHERE sfc = i_cell_barcode),
        mes_ng_sfc(i_cell_barcode));
END $$;

CREATE FUNCTION P_API_GETCELLLOT(i_barcodes text, i_celllot_s text, i_celllot_e text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', jsonb_build_object('data', jsonb_agg(jsonb_build_object('sfc', sfc, 'cell_lot', cell_lot) ORDER BY sfc)))
                           FROM mes_sfc WHERE sfc = ANY (string_to_array(i_barcodes, ',')) AND cell_lot BETWEEN i_celllot_s AND i_celllot_e HAVING count(*) > 0),
        mes_reply('NG', format('no cell of %s between lots %s and %s', i_barcodes, i_celllot_s, i_celllot_e)));
END $$;

CREATE FUNCTION P_API_GetOcvValue(i_sfc text, i_type text, i_v text, i_t text, i_celltype text, OUT o_message text) LANGUAGE plpgsql AS $$
DECLARE
    v0 numeric;
BEGIN
    -- K: the voltage drop per second since the cell's last OCV upload ({"voltage": ...}).
    SELECT (data::jsonb ->> 'voltage')::numeric INTO v0 FROM mes_upload WHERE proc = 'P_API_OCV_UPLOAD' AND sfc = i_sfc ORDER BY id DESC LIMIT 1;
    o_message := CASE WHEN v0 IS NULL THEN mes_reply('NG', format('no OCV voltage of %s', i_sfc))
        ELSE mes_reply('OK', '', jsonb_build_object('k_value', (v0 - i_v::numeric) / i_t::numeric)) END;
END $$;

CREATE FUNCTION P_API_GetPcbTestResult(i_pcb_barcodes text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce((SELECT mes_reply('OK', '', jsonb_build_object('data', data) || args) FROM mes_upload
                           WHERE proc = 'P_API_UploadData' AND sfc = i_pcb_barcodes ORDER BY id DESC LIMIT 1),
        mes_reply('NG', format('no test result of %s', i_pcb_barcodes)));
END $$;

CREATE FUNCTION P_API_SETCELLBINDXLB(i_cell_barcodes text, i_xlb_barcode text, i_ppid_barcode text, i_work_order text, i_type int,
    i_date text, i_user text, i_lever text, i_resource text, i_operation text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), (SELECT min(mes_ng_sfc(c)) FROM unnest(string_to_array(i_cell_barcodes, ',')) c));
    IF o_message IS NULL THEN
        INSERT INTO mes_bind (cell, xlb_barcode, ppid_barcode, work_order, cell_type, bind_date, cz_user, cell_level, resource_id, operation)
        SELECT c, i_xlb_barcode, i_ppid_barcode, i_work_order, i_type, i_date, i_user, i_lever, i_resource, i_operation
        FROM unnest(string_to_array(i_cell_barcodes, ',')) c;
        o_message := mes_reply('OK', format('cells %s bound to %s', i_cell_barcodes, i_xlb_barcode));
    END IF;
END $$;

CREATE FUNCTION P_API_Basket(i_basket text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource),
        (SELECT mes_reply('OK', '', jsonb_build_object('data', jsonb_agg(cell_barcode ORDER BY cell_barcode))) FROM mes_basket
         WHERE box_barcode = i_basket HAVING count(*) > 0),
        mes_reply('NG', format('basket %s is empty', i_basket)));
END $$;

CREATE FUNCTION P_API_SETBASKET(i_box_barcode text, i_cell_barcode text, i_box_type int, i_type int, i_json_data text,
    i_old_box_barcode text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    -- i_type 0 empties the box, 1 puts the cell in it.
    o_message := coalesce(mes_ng_resource(i_resource), CASE WHEN i_type = 1 THEN mes_ng_sfc(i_cell_barcode) END);
    IF o_message IS NULL AND i_type = 0 THEN
        DELETE FROM mes_basket WHERE box_barcode = i_box_barcode;
        o_message := mes_reply('OK', format('box %s emptied', i_box_barcode));
    ELSIF o_message IS NULL THEN
        INSERT INTO mes_basket VALUES (i_box_barcode, i_cell_barcode, i_box_type);
        o_message := mes_reply('OK', format('cell %s put in box %s', i_cell_barcode, i_box_barcode));
    END IF;
END $$;

-- Uploads
CREATE FUNCTION P_API_UploadStatus(i_resource text, i_date text, i_status text, i_data text, i_operation text, i_site text,
    OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_store('P_API_UploadStatus', NULL, i_resource, i_operation, i_data,
        jsonb_build_object('date', i_date, 'status', i_status, 'site', i_site)));
END $$;

CREATE FUNCTION P_API_UploadWarning(i_resource text, i_date text, i_data text, i_operation text, i_site text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_store('P_API_UploadWarning', NULL, i_resource, i_operation, i_data,
        jsonb_build_object('date', i_date, 'site', i_site)));
END $$;

CREATE FUNCTION P_API_UploadData_Param(i_resource text, i_date text, i_data text, i_sfc text, i_operation text, i_site text,
    OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_store('P_API_UploadData_Param', i_sfc, i_resource, i_operation, i_data,
        jsonb_build_object('date', i_date, 'site', i_site)));
END $$;

CREATE FUNCTION P_API_UploadData(i_sfc text, i_resource text, i_date text, i_user text, i_flag2 text, i_ng_code text, i_data text,
    i_operation text, i_site text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_UploadData', i_sfc, i_resource, i_operation, i_data,
        jsonb_build_object('date', i_date, 'user', i_user, 'flag', i_flag2, 'ng_code', i_ng_code, 'site', i_site)));
END $$;

CREATE FUNCTION P_API_UploadData_AS(i_sfc text, i_resource text, i_data text, i_user text, i_date text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_UploadData_AS', i_sfc, i_resource, NULL, i_data,
        jsonb_build_object('user', i_user, 'date', i_date)));
END $$;

CREATE FUNCTION P_API_FR_UPLOAD(i_sfc text, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_FR_UPLOAD', i_sfc, i_resource, i_operation, i_json_data));
END $$;

CREATE FUNCTION P_API_OCV_UPLOAD(i_sfc text, i_type int, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_OCV_UPLOAD', i_sfc, i_resource, i_operation, i_json_data,
        jsonb_build_object('type', i_type)));
END $$;

CREATE FUNCTION P_API_FZCCD_UPLOAD(i_sfc text, i_type int, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_FZCCD_UPLOAD', i_sfc, i_resource, i_operation, i_json_data,
        jsonb_build_object('type', i_type)));
END $$;

CREATE FUNCTION P_API_ZKFK_UPLOAD(i_sfc text, i_type int, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_ZKFK_UPLOAD', i_sfc, i_resource, i_operation, i_json_data,
        jsonb_build_object('type', i_type)));
END $$;

CREATE FUNCTION P_API_ZY_UPLOAD(i_sfc text, i_type int, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_ZY_UPLOAD', i_sfc, i_resource, i_operation, i_json_data,
        jsonb_build_object('type', i_type)));
END $$;

CREATE FUNCTION P_API_JYHC_UPLOAD(i_sfc text, i_type int, i_json_data text, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), mes_ng_sfc(i_sfc), mes_store('P_API_JYHC_UPLOAD', i_sfc, i_resource, i_operation, i_json_data,
        jsonb_build_object('type', i_type)));
END $$;

CREATE FUNCTION P_API_GETZYDATA(i_sfc text, i_type int, i_operation text, i_resource text, OUT o_message text) LANGUAGE plpgsql AS $$
BEGIN
    o_message := coalesce(mes_ng_resource(i_resource), (SELECT mes_reply('OK', '', to_jsonb(s)) FROM mes_sfc s WHERE s.sfc = i_sfc), mes_ng_sfc(i_sfc));
END $$;
